using System.Windows.Controls;
using EvteTo.Horizon.Client.Controls;
using EvteTo.Horizon.Client.Remote.ViewModels;

namespace EvteTo.Horizon.Client.Remote.Views
{
    public partial class WebrtcSharingConsentDialog : ModernWindow
    {
        /// <summary>
        /// Data context is the consent view model, set by the code that creates this view.
        /// </summary>
        public WebrtcSharingConsentDialog()
        {
            this.InitializeComponent();
        }
    }
}
