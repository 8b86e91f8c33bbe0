using Prism.Events;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Events
{
    /// <summary>
    /// The displays changed while application sessions are open.
    /// </summary>
    public class ApplicationDisplayChangedEvent : PubSubEvent
    {
    }

    /// <summary>
    /// The user asked for the client's main window.
    /// </summary>
    public class ClientShowEvent : PubSubEvent
    {
    }

    public class SessionSwitchedToEvent : PubSubEvent<ISession>
    {
    }

    public class SessionMinimizeRequestedEvent : PubSubEvent<ISession>
    {
    }

    public class DesktopLayoutChangedEvent : PubSubEvent<DesktopLayoutChangedEventArgs>
    {
    }

    public class RemoteResolutionChangedEvent : PubSubEvent<RemoteResolutionChangedEventArgs>
    {
    }

    public class RemoteDpiScalingChangedEvent : PubSubEvent<RemoteDpiScalingChangedEventArgs>
    {
    }

    /// <summary>
    /// CustomWidth and CustomHeight are read for the Custom layout only.
    /// </summary>
    public class DesktopLayoutChangedEventArgs
    {
        public ISession Entitlement { get; set; }
        public DesktopLayout DesktopLayout { get; set; }
        public int CustomWidth { get; set; }
        public int CustomHeight { get; set; }
    }

    public class RemoteResolutionChangedEventArgs
    {
        public ISession Entitlement { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class RemoteDpiScalingChangedEventArgs
    {
        public ISession Entitlement { get; set; }
        public int DPI { get; set; }
    }
}
