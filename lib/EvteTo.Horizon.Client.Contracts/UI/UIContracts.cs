using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.UI.Contracts
{
    /// <summary>
    /// A dialog window that a view service opened.
    /// </summary>
    public interface IDialogWindowEx
    {
        bool IsWindow { get; }
        void Activate();
        void Close();
    }

    public interface IServerSettingsViewService
    {
        IDialogWindowEx ShowDialog(IServer server, SettingType type, string sessionName);
    }

    public interface IAboutViewService
    {
        IDialogWindowEx ShowDialog();
    }

    public interface IInfoBarService
    {
        /// <summary>
        /// Shows the message in an info bar that follows the window; a null handle means no window.
        /// </summary>
        void Show(System.IntPtr owner, string message);
    }

    public interface IApplicationResources
    {
    }

    public interface IApplicationCommands
    {
    }

    public interface IRemoteWindow
    {
    }

    public interface IRemoteWindowFactory
    {
        IRemoteWindow CreateRemoteWindow(ISession session, IHorizonSession hzSession);
    }
}
