// Stand-in for ModernWpfUI: ContentDialog, shown in a small window of its own, written from this module's callers.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ModernWpf.Controls
{
    [TemplatePart(Name = "PrimaryButton", Type = typeof(Button))]
    [TemplatePart(Name = "SecondaryButton", Type = typeof(Button))]
    [TemplatePart(Name = "CloseButton", Type = typeof(Button))]
    public class ContentDialog : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(object), typeof(ContentDialog));

        public static readonly DependencyProperty PrimaryButtonTextProperty = RegisterButtonProperty(nameof(PrimaryButtonText), typeof(string), null);

        public static readonly DependencyProperty SecondaryButtonTextProperty = RegisterButtonProperty(nameof(SecondaryButtonText), typeof(string), null);

        public static readonly DependencyProperty CloseButtonTextProperty = RegisterButtonProperty(nameof(CloseButtonText), typeof(string), null);

        public static readonly DependencyProperty DefaultButtonProperty =
            RegisterButtonProperty(nameof(DefaultButton), typeof(ContentDialogButton), ContentDialogButton.None);

        private Button primaryButton;
        private Button secondaryButton;
        private Button closeButton;
        private Window host;
        private TaskCompletionSource<ContentDialogResult> completion;

        static ContentDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ContentDialog), new FrameworkPropertyMetadata(typeof(ContentDialog)));
        }

        public event TypedEventHandler<ContentDialog, ContentDialogClosingEventArgs> Closing;

        public event RoutedEventHandler CloseButtonClick;

        public object Title
        {
            get => GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string PrimaryButtonText
        {
            get => (string)GetValue(PrimaryButtonTextProperty);
            set => SetValue(PrimaryButtonTextProperty, value);
        }

        public string SecondaryButtonText
        {
            get => (string)GetValue(SecondaryButtonTextProperty);
            set => SetValue(SecondaryButtonTextProperty, value);
        }

        public string CloseButtonText
        {
            get => (string)GetValue(CloseButtonTextProperty);
            set => SetValue(CloseButtonTextProperty, value);
        }

        public ContentDialogButton DefaultButton
        {
            get => (ContentDialogButton)GetValue(DefaultButtonProperty);
            set => SetValue(DefaultButtonProperty, value);
        }

        public Task<ContentDialogResult> ShowAsync(Window owner)
        {
            if (completion != null)
            {
                throw new InvalidOperationException("The dialog is already showing.");
            }

            completion = new TaskCompletionSource<ContentDialogResult>();
            host = new Window
            {
                Title = Title?.ToString() ?? string.Empty,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Owner = owner,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
                Content = this
            };
            host.Closed += (sender, e) =>
            {
                // Release the dialog so it can be shown again; closing the window means no button was chosen.
                ((Window)sender).Content = null;
                host = null;
                Complete(ContentDialogResult.None);
            };
            host.Show();
            return completion.Task;
        }

        public void Hide() => Complete(ContentDialogResult.None);

        public override void OnApplyTemplate()
        {
            if (primaryButton != null)
            {
                primaryButton.Click -= OnPrimaryButtonClick;
                secondaryButton.Click -= OnSecondaryButtonClick;
                closeButton.Click -= OnCloseButtonClick;
            }

            base.OnApplyTemplate();
            primaryButton = GetTemplateChild("PrimaryButton") as Button ?? new Button();
            secondaryButton = GetTemplateChild("SecondaryButton") as Button ?? new Button();
            closeButton = GetTemplateChild("CloseButton") as Button ?? new Button();
            primaryButton.Click += OnPrimaryButtonClick;
            secondaryButton.Click += OnSecondaryButtonClick;
            closeButton.Click += OnCloseButtonClick;
            UpdateButtons();
        }

        private static DependencyProperty RegisterButtonProperty(string name, Type type, object defaultValue) =>
            DependencyProperty.Register(name, type, typeof(ContentDialog),
                new PropertyMetadata(defaultValue, (d, e) => ((ContentDialog)d).UpdateButtons()));

        private void UpdateButtons()
        {
            UpdateButton(primaryButton, PrimaryButtonText, ContentDialogButton.Primary);
            UpdateButton(secondaryButton, SecondaryButtonText, ContentDialogButton.Secondary);
            UpdateButton(closeButton, CloseButtonText, ContentDialogButton.Close);
        }

        private void UpdateButton(Button button, string text, ContentDialogButton kind)
        {
            if (button != null)
            {
                button.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
                button.IsDefault = DefaultButton == kind;
            }
        }

        /// <summary>
        /// In this stub, choosing the primary or secondary button only completes ShowAsync. There
        /// is no PrimaryButtonClick or SecondaryButtonClick event, unlike ModernWpf, which raises
        /// one before the dialog closes.
        /// </summary>
        private void OnPrimaryButtonClick(object sender, RoutedEventArgs e) => Complete(ContentDialogResult.Primary);

        private void OnSecondaryButtonClick(object sender, RoutedEventArgs e) => Complete(ContentDialogResult.Secondary);

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            // CloseButtonClick passes on the button's RoutedEventArgs, whereas ModernWpf passes
            // ContentDialogButtonClickEventArgs, whose Cancel can keep the dialog open. Here the
            // click goes on to Complete regardless.
            CloseButtonClick?.Invoke(this, e);
            Complete(ContentDialogResult.None);
        }

        // Raises Closing, then closes the host window and completes ShowAsync; a handler that hid the dialog already completed it.
        private void Complete(ContentDialogResult result)
        {
            if (completion == null)
            {
                return;
            }

            // Closing carries no Result or Cancel in this stub, so a handler can neither read the
            // choice nor keep the dialog open, unlike ModernWpf, where setting Cancel does.
            Closing?.Invoke(this, new ContentDialogClosingEventArgs());
            if (completion == null)
            {
                return;
            }

            var pending = completion;
            var window = host;
            completion = null;
            host = null;
            window?.Close();
            pending.SetResult(result);
        }
    }
}
