/*
 * Mirrors selection in both directions between a template ListBox and a caller-supplied list.
 * OnApplyTemplate attaches to the ListBox, and OnPropertyChanged subscribes to the SelectedScreens
 * collection's change notifications when it raises them; both then copy SelectedScreens into the
 * list box. A user pick edits SelectedScreens in place rather than replacing it, so the bound list
 * instance stays the same. The syncing flag is held during every copy so the events each copy
 * raises are ignored, and SelectionCommand runs only after the flag is cleared.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvteTo.Horizon.Client.Remote.Controls
{
    /// <summary>
    /// Lookless monitor-selection control. Its template lists ScreensSource in PART_ScreenList; this
    /// class keeps that list's selection and SelectedScreens in step and runs SelectionCommand on
    /// each change from either side.
    /// </summary>
    public class ScreenPicker : Control
    {
        public static readonly DependencyProperty ScreensSourceProperty = DependencyProperty.Register("ScreensSource", typeof(IEnumerable), typeof(ScreenPicker), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Stays null until a caller supplies a list; while it is null, user picks are not
        /// recorded.
        /// </summary>
        public static readonly DependencyProperty SelectedScreensProperty = DependencyProperty.Register("SelectedScreens", typeof(IList), typeof(ScreenPicker), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// SelectListFromScreens reads the ListBox's own SelectionMode, not this property.
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(ScreenPicker), new FrameworkPropertyMetadata(SelectionMode.Single));
        public static readonly DependencyProperty SelectionCommandProperty = DependencyProperty.Register("SelectionCommand", typeof(ICommand), typeof(ScreenPicker), new FrameworkPropertyMetadata(null));

        static ScreenPicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScreenPicker), new FrameworkPropertyMetadata(typeof(ScreenPicker)));
        }

        public static IEnumerable GetScreensSource(DependencyObject d)
        {
            return (IEnumerable)d.GetValue(ScreensSourceProperty);
        }

        public static void SetScreensSource(DependencyObject d, IEnumerable value)
        {
            d.SetValue(ScreensSourceProperty, value);
        }

        public static ICommand GetSelectionCommand(DependencyObject d)
        {
            return (ICommand)d.GetValue(SelectionCommandProperty);
        }

        public static void SetSelectionCommand(DependencyObject d, ICommand value)
        {
            d.SetValue(SelectionCommandProperty, value);
        }

        public ICommand SelectionCommand {
            get { return GetSelectionCommand(this); }
            set { SetSelectionCommand(this, value); }
        }

        public IEnumerable ScreensSource {
            get => (IEnumerable)GetValue(ScreensSourceProperty);
            set => SetValue(ScreensSourceProperty, value);
        }

        public IList SelectedScreens {
            get => (IList)GetValue(SelectedScreensProperty);
            set => SetValue(SelectedScreensProperty, value);
        }

        public SelectionMode SelectionMode {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        private ListBox screenList;
        // Set while one side is copied to the other, so the copy does not echo back.
        private bool syncing;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Unhooks the previous ListBox when the template is applied again, so its events no
            // longer reach this control.
            if (screenList != null)
            {
                screenList.SelectionChanged -= OnScreenListSelectionChanged;
            }
            screenList = GetTemplateChild("PART_ScreenList") as ListBox;
            if (screenList != null)
            {
                screenList.SelectionChanged += OnScreenListSelectionChanged;
            }
            // A list box created after SelectedScreens was set still shows that selection.
            SelectListFromScreens();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == SelectedScreensProperty)
            {
                // Follows changes the view model makes to the list, e.g. Reset clearing it.
                if (e.OldValue is INotifyCollectionChanged oldList)
                {
                    oldList.CollectionChanged -= OnSelectedScreensChanged;
                }
                if (e.NewValue is INotifyCollectionChanged newList)
                {
                    newList.CollectionChanged += OnSelectedScreensChanged;
                }
                // This can run before the template is applied; screenList is then null and the
                // call returns at once.
                SelectListFromScreens();
            }
        }

        private void OnSelectedScreensChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // True here means OnScreenListSelectionChanged is editing the list itself, so the list
            // box already matches.
            if (syncing)
            {
                return;
            }
            SelectListFromScreens();
            // A change from the view model's side, e.g. Reset, is validated like a pick, so a stale error clears.
            ExecuteSelectionCommand();
        }

        private void SelectListFromScreens()
        {
            if (screenList == null || syncing)
            {
                return;
            }
            syncing = true;
            // UnselectAll raises SelectionChanged; with syncing set, that handler does not remove
            // those items from SelectedScreens.
            screenList.UnselectAll();
            foreach (var screen in SelectedScreens ?? Array.Empty<object>())
            {
                // Entries the ListBox does not hold are skipped but stay in SelectedScreens.
                if (!screenList.Items.Contains(screen))
                {
                    continue;
                }
                if (screenList.SelectionMode == SelectionMode.Single)
                {
                    // Each assignment replaces the previous one, so with SelectedScreens [A, B] in
                    // single mode only B ends up selected.
                    screenList.SelectedItem = screen;
                }
                else
                {
                    screenList.SelectedItems.Add(screen);
                }
            }
            syncing = false;
        }

        private void OnScreenListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (syncing || SelectedScreens == null)
            {
                return;
            }
            syncing = true;
            // Removals go first; the Contains check keeps an item that is already in the list from
            // being added twice.
            foreach (var screen in e.RemovedItems)
            {
                SelectedScreens.Remove(screen);
            }
            foreach (var screen in e.AddedItems)
            {
                if (!SelectedScreens.Contains(screen))
                {
                    SelectedScreens.Add(screen);
                }
            }
            syncing = false;
            // Called after syncing is cleared, so changes the command makes to SelectedScreens are
            // copied back to the list box.
            ExecuteSelectionCommand();
        }

        private void ExecuteSelectionCommand()
        {
            // A null command, or CanExecute returning false, skips execution; null is passed as
            // the parameter.
            if (SelectionCommand?.CanExecute(null) == true)
            {
                SelectionCommand.Execute(null);
            }
        }
    }
}
