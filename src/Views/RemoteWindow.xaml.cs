using ModernWpf.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using EvteTo.Horizon.Client.Controls;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.Remote.Controls;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.SdkExtensions;

namespace EvteTo.Horizon.Client.Remote.Views
{
    public partial class RemoteWindow : ModernWindow
    {
        /// <summary>
        /// Cached layer for the adorner; cleared on hide so the next show looks it up again.
        /// </summary>
        private AdornerLayer adornerLayer;
        private ContentAdorner adorner;

        // Use the counter to solve conflicts between multiple functions using airspace mitigation.
        private int airspaceMitigation;

        /// <summary>
        /// Null when the border's child is not a HorizonRemoteHost, so the mitigation calls below
        /// would then throw.
        /// </summary>
        private HorizonRemoteHost HorizonRemoteHost
            => RemoteHost.Child as HorizonRemoteHost;

        public RemoteWindow()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Reference-counted: only the first request switches offscreen mode on, so overlay and
        /// adorner content can each request it independently.
        /// </summary>
        public void RequestAirspaceMitigation()
        {
            if (++airspaceMitigation == 1)
            {
                // Set HorizonRemoteHost offscreen mode to true to solve airsaceMitigation issue.
                HorizonRemoteHost.IsOffscreenMode = true;
            }
        }

        /// <summary>
        /// Only the release that brings the count back to zero turns offscreen mode off; an
        /// unmatched release drives the count negative and the next request will not turn it on.
        /// </summary>
        public void ReleaseAirspaceMitigation()
        {
            if (--airspaceMitigation == 0)
            {
                // Set HorizonRemoteHost offscreen mode back to false.
                HorizonRemoteHost.IsOffscreenMode = false;
            }
        }

        /// <summary>
        /// Only the show that adds the adorner requests mitigation; a later show swaps its child,
        /// so the one hide that removes it releases the one request.
        /// </summary>
        public void ShowAdorneredContent(UIElement content)
        {
            ContentPresenter adornedElement = null;

            // The 'RemoteWindow' can use either 'ModernWindow.ContentTemplate' or implicit 'DataTemplates' to set the 'Content', e.g.
            //     Window.Content = viewModel -> with DataTemplate
            //     Window.Content = view
            // In the second case, the WPF framework already creates 'Content' element as adorner container, so just get it here for adorner.
            if (Content is UIElement view)
            {
                // With a view as Content, its visual parent is the ContentPresenter the framework
                // created, which serves as the adorned element.
                adornedElement = VisualTreeHelper.GetParent(view) as ContentPresenter;
            }

            // If the 'Window' does NOT provide 'Content', find the 'ContentPresenter' in the visual tree as adorner container.
            if (adornedElement == null)
            {
                // Fallback for a view model as Content: the presenter sits below the window's
                // AdornerDecorator.
                var adornerDecorator = this.FindDescendant<AdornerDecorator>();
                if (adornerDecorator != null)
                {
                    adornedElement = adornerDecorator.FindDescendant<ContentPresenter>();
                }
            }

            // If no presenter was found, the lookup gets null and the Add below fails.
            adornerLayer ??= AdornerLayer.GetAdornerLayer(adornedElement);

            if (adorner == null)
            {
                RequestAirspaceMitigation();
                // Reused on later calls by swapping its child instead of adding a second adorner.
                adorner = new ContentAdorner(adornedElement, content);
                adornerLayer.Add(adorner);
            }
            else
            {
                adorner.Child = content;
            }
        }

        public void HideAdorneredContent()
        {
            // Nothing shown, so no mitigation release either; keeps the counter balanced.
            if (adornerLayer == null || adorner == null)
            {
                return;
            }

            adornerLayer.Remove(adorner);
            adornerLayer = null;
            adorner = null;

            ReleaseAirspaceMitigation();
        }

        /// <summary>
        /// Every show requests mitigation; pair each with one HideOverlayedContent.
        /// </summary>
        public void ShowOverlaiedContent(FrameworkElement content)
        {
            RequestAirspaceMitigation();

            RemoteHostOverlay.SetContent(content);
        }

        /// <summary>
        /// Releases unconditionally, even if nothing was shown.
        /// </summary>
        public void HideOverlayedContent()
        {
            RemoteHostOverlay.SetContent(null);

            ReleaseAirspaceMitigation();
        }
    }
}
