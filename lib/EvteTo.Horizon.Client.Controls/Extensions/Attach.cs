/*
 * Defines two attached properties for views. Behavior hands the element to an IAttachableBehavior
 * and detaches it again when the element's window closes. ClosedCommand runs a command when a
 * window closes. On a window, both properties share one Closed handler, which runs the command
 * before detaching the behavior. That handler removes itself, so each close runs it once.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace EvteTo.Horizon.Client.Controls.Extensions
{
    public static class Attach
    {
        public static readonly DependencyProperty BehaviorProperty = DependencyProperty.RegisterAttached(
            "Behavior", typeof(IAttachableBehavior), typeof(Attach), new PropertyMetadata(null, OnBehaviorChanged));

        public static readonly DependencyProperty ClosedCommandProperty = DependencyProperty.RegisterAttached(
            "ClosedCommand", typeof(ICommand), typeof(Attach), new PropertyMetadata(null, OnClosedCommandChanged));

        public static IAttachableBehavior GetBehavior(DependencyObject element)
            => (IAttachableBehavior)element.GetValue(BehaviorProperty);

        public static void SetBehavior(DependencyObject element, IAttachableBehavior value)
            => element.SetValue(BehaviorProperty, value);

        public static ICommand GetClosedCommand(DependencyObject element)
            => (ICommand)element.GetValue(ClosedCommandProperty);

        public static void SetClosedCommand(DependencyObject element, ICommand value)
            => element.SetValue(ClosedCommandProperty, value);

        private static void OnBehaviorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as IAttachableBehavior)?.Detach();
            // The old behavior is detached first, so setting the property to null simply breaks
            // the link.
            if (e.NewValue is not IAttachableBehavior behavior)
            {
                return;
            }

            behavior.Attach(d);
            if (d is Window window)
            {
                HookClosed(window);
            }
            else if (d is FrameworkElement element)
            {
                // The element's window is known only once it is in the tree.
                void OnLoaded(object sender, RoutedEventArgs args)
                {
                    // The handler runs only on the first Loaded, so the element is tied to the
                    // window it was first loaded into; if it has no window then, none is hooked
                    // later.
                    element.Loaded -= OnLoaded;
                    var owner = Window.GetWindow(element);
                    if (owner != null)
                    {
                        owner.Closed += (s, a) => DetachFrom(element);
                    }
                }

                element.Loaded += OnLoaded;
            }
        }

        private static void OnClosedCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // ClosedCommand does nothing on elements that are not windows; such elements are only
            // detached on close.
            if (d is Window window)
            {
                HookClosed(window);
            }
        }

        private static void HookClosed(Window window)
        {
            // Removing before adding keeps a single subscription when both properties are set, or
            // when one is set twice.
            window.Closed -= OnWindowClosed;
            window.Closed += OnWindowClosed;
        }

        private static void OnWindowClosed(object sender, EventArgs e)
        {
            var window = (Window)sender;
            window.Closed -= OnWindowClosed;

            var command = GetClosedCommand(window);
            // The command runs with a null parameter before the behavior is detached, so it can
            // still reach the window through the behavior.
            if (command?.CanExecute(null) == true)
            {
                command.Execute(null);
            }

            DetachFrom(window);
        }

        /// <summary>
        /// Detaches the element's behavior only while it still points at that element.
        /// </summary>
        private static void DetachFrom(DependencyObject element)
        {
            var behavior = GetBehavior(element);
            // The check skips a behavior that has since been attached to another element, for
            // example one shared by two views, so closing one window does not cut the other's
            // link.
            if (behavior != null && ReferenceEquals(behavior.GetAssociatedObject<DependencyObject>(), element))
            {
                behavior.Detach();
            }
        }
    }
}
