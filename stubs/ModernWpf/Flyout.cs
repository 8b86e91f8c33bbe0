// Stand-in for ModernWpfUI: Flyout, a Popup holding Content below the element that opens it, written from this module's callers.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace ModernWpf.Controls
{
    // A FrameworkContentElement that its SplitButton adds as a logical child, and whose Popup is its own
    // logical child: bindings on the Flyout (IsOpen) and in its Content inherit the SplitButton's
    // DataContext, and ElementName finds names of the enclosing view.
    [ContentProperty(nameof(Content))]
    public class Flyout : FrameworkContentElement
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register(nameof(Content), typeof(object), typeof(Flyout),
                new PropertyMetadata(null, (d, e) => ((Flyout)d).border.Child = e.NewValue as UIElement ?? new ContentPresenter { Content = e.NewValue }));

        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(Flyout),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((Flyout)d).OnIsOpenChanged((bool)e.NewValue)));

        private readonly Popup popup;
        private readonly Border border;

        public Flyout()
        {
            border = new Border
            {
                Padding = new Thickness(8),
                BorderThickness = new Thickness(1)
            };
            border.SetResourceReference(Border.BackgroundProperty, SystemColors.WindowBrushKey);
            border.SetResourceReference(Border.BorderBrushProperty, SystemColors.ActiveBorderBrushKey);
            popup = new Popup { StaysOpen = false, Placement = PlacementMode.Bottom, Child = border };
            // SetCurrentValue keeps a binding on IsOpen in place and pushes the new state to its source.
            popup.Opened += (sender, e) => SetCurrentValue(IsOpenProperty, true);
            popup.Closed += (sender, e) => SetCurrentValue(IsOpenProperty, false);
            AddLogicalChild(popup);
        }

        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        // Settable so that XAML can bind it (OneWayToSource); setting it opens or closes the flyout.
        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        protected override IEnumerator LogicalChildren => new object[] { popup }.GetEnumerator();

        public void ShowAt(FrameworkElement placementTarget)
        {
            popup.PlacementTarget = placementTarget;
            popup.IsOpen = true;
        }

        public void Hide() => popup.IsOpen = false;

        private void OnIsOpenChanged(bool isOpen)
        {
            popup.PlacementTarget ??= Parent as UIElement;
            popup.IsOpen = isOpen;
        }
    }
}
