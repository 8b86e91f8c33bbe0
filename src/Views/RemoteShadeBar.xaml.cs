/*
 * Runs a small toolbar window owned by the remote window that can be dragged, is held inside the
 * owner's frame, snaps to the top edge of its monitor, and can be pinned or auto-hidden. Its
 * position is stored as a fraction of the monitor bounds, so Show can put it back, even on another
 * monitor. Reposition is queued on the dispatcher; it clamps size and position to the owner's
 * frame and re-checks docking. The docked, pinned and auto-hide flags together pick one of three
 * visual states. Close requests are cancelled, so the bar is only ever hidden.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using Prism.Commands;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Remote.Views
{
    public partial class RemoteShadeBar : Window, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Names of visual states taken with nameof, so they match the named elements and go
        /// straight to VisualStateManager.
        /// </summary>
        private const string StatePinned = nameof(PinnedState);
        private const string StateUnpinned = nameof(UnpinnedState);
        private const string StateFloating = nameof(FloatingState);

        /// <summary>
        /// Equals 1/256 (0.00390625); TabletControlOpacityValue returns either this or Zero.
        /// </summary>
        private const double OneBit = 1.0d / 0x100;
        private const double Zero = 0d;

        /// <summary>
        /// Top-left corner as a fraction of the monitor's size: a bar at X=2400 on a monitor
        /// starting at X=1920 that is 1920 wide gives X=0.25.
        /// </summary>
        private Point relativeLocation;
        private readonly IMonitorService monitorService;
        private readonly ILogger logger;
        private bool isDocked = false;
        private bool isPinned = false;
        private bool isCollapsed = false;
        private bool isAutoHide = false;
        private bool isCommandbarFlyoutOpen = false;
        private DelegateCommand dockCommand;
        private DelegateCommand togglePinCommand;
        private DelegateCommand toggleCollapseCommand;
        /// <summary>
        /// Starting value exposed through AutoHideTransform; no code in this class changes it.
        /// </summary>
        private double autoHideTransform = -38.0d;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Set only by DockCommand and Reposition. Docking saves the location so a later Show
        /// restores the docked spot, and the opacity value depends on this flag.
        /// </summary>
        public bool IsDocked
        {
            get => isDocked;
            private set
            {
                SetProperty(ref isDocked, value);
                if (value)
                {
                    SaveRelativeLocation();
                }
                RaisePropertyChanged(nameof(TabletControlOpacityValue));
            }
        }

        /// <summary>
        /// The registry is written only on a real change, and before the field is updated. The bool
        /// is stored as a string-kind value.
        /// </summary>
        public bool IsPinned
        {
            get => isPinned;
            set
            {
                if (isPinned != value)
                {
                    Registry.SetValue(@"HKEY_CURRENT_USER\Software\EvteTo, Inc.\EvteTo VDM\Client", "InitialPinState", value, RegistryValueKind.String);
                }
                SetProperty(ref isPinned, value);
                RaisePropertyChanged(nameof(TabletControlOpacityValue));
            }
        }

        /// <summary>
        /// Nonzero only when docked and not pinned. It has no backing field, so the IsDocked and
        /// IsPinned setters raise its change notice.
        /// </summary>
        public double TabletControlOpacityValue
        {
            get => IsDocked && !isPinned ? OneBit : Zero;
        }

        public bool IsCollapsed
        {
            get => isCollapsed; set => SetProperty(ref isCollapsed, value);
        }

        /// <summary>
        /// The equality check makes UpdateVisualState run only when the flag actually flips.
        /// </summary>
        public bool IsAutoHide
        {
            get => isAutoHide;
            set
            {
                if (isAutoHide != value)
                {
                    SetProperty(ref isAutoHide, value);
                    UpdateVisualState();
                }
            }
        }

        public double AutoHideTransform
        {
            get => autoHideTransform;
            set => SetProperty(ref autoHideTransform, value);
        }

        /// <summary>
        /// True only when the owner has a live handle and is visible and not minimized; it guards
        /// every read of the owner's frame bounds.
        /// </summary>
        public bool IsOwnerValid
        {
            get => WindowExtensions.IsWindow(Owner) && Owner.IsVisible && Owner.WindowState != WindowState.Minimized;
        }

        public bool IsValid
        {
            get => WindowExtensions.IsWindow(this) && IsVisible;
        }

        /// <summary>
        /// Forcing sets the distance to 0, so this command always docks and shows the docked state.
        /// </summary>
        public DelegateCommand DockCommand => dockCommand ?? (dockCommand = new DelegateCommand(() => { IsDocked = DockToTop(true); UpdateVisualState(); }));

        /// <summary>
        /// Pinning turns auto-hide off and unpinning turns it on. The visual state is refreshed
        /// through the IsAutoHide setter, which acts only when that value changes.
        /// </summary>
        public DelegateCommand TogglePinCommand => togglePinCommand ?? (togglePinCommand = new DelegateCommand(() => { IsPinned = !IsPinned; IsAutoHide = !IsPinned; }));

        public DelegateCommand ToggleCollapseCommand => toggleCollapseCommand ?? (toggleCollapseCommand = new DelegateCommand(() => IsCollapsed = !IsCollapsed));

        /// <summary>
        /// Owner is set before InitializeComponent. The handlers are attached before the window is
        /// ever shown.
        /// </summary>
        public RemoteShadeBar(Window remoteWindow, IMonitorService monitorService, ILogger logger)
        {
            Owner = remoteWindow;
            this.monitorService = monitorService;
            this.logger = logger;
            this.Loaded += (s, e) =>
            {
                // On load the bar is centred at the top of its monitor before RestrictInOwner
                // runs. Because RestrictInOwner only queues Reposition, SaveRelativeLocation
                // records this centred spot, not the clamped one.
                var monitor = monitorService.GetMonitor(WindowExtensions.Handle(this));
                WindowExtensions.TopCenter(this, monitor.Bounds);
                RestrictInOwner();
                SaveRelativeLocation();
                IsAutoHide = !IsMouseOver;
            };
            this.IsVisibleChanged += (s, e) => this.logger.For().Info("The remote window shadebar {Title} is {visibility}.", Title, Visibility);
            this.Closed += (s, e) => this.logger.For().Info("The remote window shadebar {Title} has been closed.", Title);
            // Every close request is cancelled, so hiding is the only way the bar leaves the
            // screen.
            this.Closing += (_, e) => e.Cancel = true;
            InitializeComponent();
        }

        /// <summary>
        /// Keeps the bar shown while a command bar flyout is open, even after the pointer leaves
        /// it.
        /// </summary>
        public void UpdateAutoHideStatus(bool flyoutOpen)
        {
            isCommandbarFlyoutOpen = flyoutOpen;
            IsAutoHide = !IsMouseOver && !isCommandbarFlyoutOpen;
        }

        /// <summary>
        /// The flyout flag is cleared on each show. The bar is then moved to its saved relative
        /// spot and clamped into the owner.
        /// </summary>
        public void Show()
        {
            if (!this.IsDisposed())
            {
                base.Show();
                isCommandbarFlyoutOpen = false;
                RestrictInOwner();
                RepositionInOwner();
            }
        }

        /// <summary>
        /// The location is saved before base.Hide because SaveRelativeLocation returns early once
        /// the window is no longer visible.
        /// </summary>
        public new void Hide()
        {
            if (WindowExtensions.IsWindow(this) && !this.IsDisposed())
            {
                SaveRelativeLocation();
                base.Hide();
            }
        }

        /// <summary>
        /// Uses the monitor the bar is on now. It returns without saving unless the bar has a live
        /// handle and is visible.
        /// </summary>
        private void SaveRelativeLocation()
        {
            if (!IsValid) return;

            var bounds = this.GetWindowRect();
            var monitor = monitorService.GetMonitor(WindowExtensions.Handle(this));
            relativeLocation.X = (bounds.X - monitor.Bounds.X) / monitor.Bounds.Width;
            relativeLocation.Y = (bounds.Y - monitor.Bounds.Y) / monitor.Bounds.Height;
        }

        /// <summary>
        /// Reads the owner's monitor, not the bar's own, so the stored fractions place the bar on
        /// whichever monitor the owner now occupies. A clamp is then queued.
        /// </summary>
        private void RepositionInOwner()
        {
            if (!IsOwnerValid || !IsValid) return;

            var monitor = monitorService.GetMonitor(WindowExtensions.Handle(Owner));
            this.MoveTo(monitor.Bounds, relativeLocation);

            Dispatcher.BeginInvoke(new Action(() => Reposition(Owner.GetExtendedFrameBounds())));
        }

        private void RestrictInOwner()
        {
            if (!IsOwnerValid || !IsValid) return;

            Dispatcher.BeginInvoke(new Action(() => Reposition(Owner.GetExtendedFrameBounds())));
        }

        /// <summary>
        /// The owner rect arrives in device pixels and is converted to logical units first. A rect
        /// with an infinite corner, or 8 units or less across, is logged and ignored.
        /// </summary>
        private void Reposition(Rect rect)
        {
            var point = DpiAwareness.DeviceToLogicalUnits(this, rect.Location);
            var size = (Size)DpiAwareness.DeviceToLogicalUnits(this, (Point)rect.Size);
            if (double.IsInfinity(point.X) || double.IsInfinity(point.Y) || size.Width <= 8.0d || size.Height <= 8.0d)
            {
                logger.For().Debug("Couldn't reposition the shade bar with {ShadeBarRect}.", rect);
                return;
            }
            // Keeps an 8-unit margin. If the bar is still wider than the owner, its width is fixed
            // and only its height follows the content.
            this.MaxWidth = size.Width - 8.0d;
            this.MaxHeight = size.Height - 8.0d;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            if (this.ActualWidth > size.Width)
            {
                this.Width = size.Width - 8.0d;
                this.SizeToContent = SizeToContent.Height;
            }
            // The left and top edges are clamped first. Then the right edge: with the owner at 0
            // and 1000 wide, a bar at Left 900 that is 200 wide moves to Left 800.
            if (this.Left < point.X)
            {
                this.Left = point.X;
            }
            if (this.Top < point.Y)
            {
                this.Top = point.Y;
            }
            var right = point.X + size.Width;
            if (this.Left + this.ActualWidth > right)
            {
                this.Left = Math.Min(right - this.ActualWidth, this.Left);
            }
            var bottom = point.Y + size.Height;
            if (this.Top + this.ActualHeight > bottom)
            {
                this.Top = Math.Min(bottom - this.ActualHeight, this.Top);
            }
            // DockToTop may also move Top onto the monitor edge; the visual state changes only
            // when the docked flag changes.
            var shouldIsDocked = DockToTop();
            if (shouldIsDocked != IsDocked)
            {
                IsDocked = shouldIsDocked;
                UpdateVisualState();
            }
        }

        /// <summary>
        /// Snaps when Top is within 6 logical units of the monitor's top: with the monitor top at
        /// 0, Top 5 becomes 0 and returns true, while Top 7 is left alone and returns false.
        /// Passing force makes the distance 0, so it always snaps.
        /// </summary>
        private bool DockToTop(bool force = false)
        {
            var monitor = monitorService.GetMonitor(WindowExtensions.Handle(this));
            var point = DpiAwareness.DeviceToLogicalUnits(this, monitor.Bounds.Location);
            var distance = force ? 0.0d : Math.Abs(this.Top - point.Y);
            if (distance <= 6.0d)
            {
                this.Top = point.Y;
                return true;
            }
            return false;
        }

        /// <summary>
        /// DragMove runs until the mouse button is released.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }

        /// <summary>
        /// After a drag the new spot is recorded and focus goes back to the owner window.
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            SaveRelativeLocation();
            Owner?.Activate();
        }

        /// <summary>
        /// After a DPI change the bar sizes to its content again, which undoes any fixed width set
        /// by Reposition.
        /// </summary>
        protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
        {
            base.OnDpiChanged(oldDpi, newDpi);
            this.SizeToContent = SizeToContent.WidthAndHeight;
        }

        private void OnMouseOverChanged(object sender, MouseEventArgs e)
        {
            IsAutoHide = !IsMouseOver && !isCommandbarFlyoutOpen;
        }

        /// <summary>
        /// When undocked the state is always Floating. When docked, Pinned is used if the bar is
        /// pinned or not auto-hiding, and Unpinned only when it is unpinned and auto-hiding.
        /// </summary>
        private void UpdateVisualState(bool useTransitions = true)
        {
            string state;
            if (IsDocked)
            {
                state = IsPinned ? StatePinned : IsAutoHide ? StateUnpinned : StatePinned;
            }
            else
            {
                state = StateFloating;
            }
            VisualStateManager.GoToElementState(LayoutRoot, state, useTransitions);
        }

        /// <summary>
        /// There is no equality check, so every call raises PropertyChanged; IsAutoHide adds its
        /// own check.
        /// </summary>
        private void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            RaisePropertyChanged(propertyName);
        }

        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
