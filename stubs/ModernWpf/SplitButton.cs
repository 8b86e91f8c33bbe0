// Stand-in for ModernWpfUI: SplitButton, a Button with a drop-down part that opens its Flyout, written from this module's callers.
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ModernWpf.Controls
{
    /// <summary>
    /// This stub derives from Button, so it inherits Button's Click and Command, unlike ModernWpf,
    /// whose SplitButton derives from ContentControl and defines its own Click.
    /// </summary>
    [TemplatePart(Name = "DropDownButton", Type = typeof(ButtonBase))]
    public class SplitButton : Button
    {
        public static readonly DependencyProperty FlyoutProperty =
            DependencyProperty.Register(nameof(Flyout), typeof(Flyout), typeof(SplitButton),
                new PropertyMetadata(null, (d, e) => ((SplitButton)d).OnFlyoutChanged((Flyout)e.OldValue, (Flyout)e.NewValue)));

        private ButtonBase dropDownButton;

        static SplitButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButton), new FrameworkPropertyMetadata(typeof(SplitButton)));
        }

        public Flyout Flyout
        {
            get => (Flyout)GetValue(FlyoutProperty);
            set => SetValue(FlyoutProperty, value);
        }

        protected override IEnumerator LogicalChildren
        {
            get
            {
                var children = new List<object>();
                var baseChildren = base.LogicalChildren;
                while (baseChildren != null && baseChildren.MoveNext())
                {
                    children.Add(baseChildren.Current);
                }

                if (Flyout != null)
                {
                    children.Add(Flyout);
                }

                return children.GetEnumerator();
            }
        }

        public override void OnApplyTemplate()
        {
            if (dropDownButton != null)
            {
                dropDownButton.Click -= OnDropDownClick;
            }

            base.OnApplyTemplate();
            dropDownButton = GetTemplateChild("DropDownButton") as ButtonBase;
            if (dropDownButton != null)
            {
                dropDownButton.Click += OnDropDownClick;
            }
        }

        private void OnFlyoutChanged(Flyout oldFlyout, Flyout newFlyout)
        {
            if (oldFlyout != null)
            {
                RemoveLogicalChild(oldFlyout);
            }

            if (newFlyout != null)
            {
                AddLogicalChild(newFlyout);
            }
        }

        private void OnDropDownClick(object sender, RoutedEventArgs e)
        {
            // Handled, so the click of the arrow part is not taken for a click of the button itself.
            e.Handled = true;
            Flyout?.ShowAt(this);
        }
    }
}
