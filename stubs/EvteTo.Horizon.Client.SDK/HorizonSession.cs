// Stand-in for the remote-display SDK: a plain session for the example and the tests; it records every call.
using System.Collections.Generic;

namespace EvteTo.Horizon.Client.SDK
{
    public class HorizonSession : IHorizonSession
    {
        public List<string> Calls { get; } = new List<string>();

        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsDesktop { get; set; } = true;
        public bool IsApplication { get; set; }
        public bool IsCollaboration { get; set; }
        public bool IsFullscreen { get; set; }
        public bool IsMultimon { get; set; }
        public IList<int> Monitors { get; set; } = new List<int>();
        public HorizonSize InitialViewSize { get; set; }
        public int AppSignInWindowTimeout { get; set; } = 30;
        public bool IsActivated { get; set; }
        public bool CanReset { get; set; } = true;
        public bool CanRestart { get; set; } = true;
        public bool ScreenCaptureEnabled { get; set; } = true;

        public HorizonFolderRedirectionSetting LastFolderRedirectionSetting { get; set; }

        public HorizonEvent<IHorizonSession> Connected { get; } = new HorizonEvent<IHorizonSession>();
        private bool disconnected;

        public HorizonEvent<string> Disconnected { get; } = new HorizonEvent<string>();
        public HorizonEvent<bool> VisibilityChanged { get; } = new HorizonEvent<bool>();
        public HorizonEvent<bool> GrabStateChanged { get; } = new HorizonEvent<bool>();
        public HorizonEvent<int> FileCopyPasteProgress { get; } = new HorizonEvent<int>();
        public HorizonEvent<int> FileCopyPasteError { get; } = new HorizonEvent<int>();
        public HorizonEvent<int> FileDragDropProgress { get; } = new HorizonEvent<int>();
        public HorizonEvent<int> FileDragDropError { get; } = new HorizonEvent<int>();
        public HorizonEvent<HorizonFolderRedirectionMode> FolderRedirectionReady { get; } = new HorizonEvent<HorizonFolderRedirectionMode>();
        public HorizonEvent<bool> ScreenCaptureFunctionReady { get; } = new HorizonEvent<bool>();
        public HorizonEvent<IHorizonSession> GeolocationRedirectionRequested { get; } = new HorizonEvent<IHorizonSession>();
        public HorizonEvent<HorizonWebrtcSharingRequest> WebrtcSharingPermRequested { get; } = new HorizonEvent<HorizonWebrtcSharingRequest>();
        public HorizonEvent<HorizonAppSignInWindowRequest> ShowAppSignInWindow { get; } = new HorizonEvent<HorizonAppSignInWindowRequest>();
        public HorizonEvent<IHorizonSession> Reconnecting { get; } = new HorizonEvent<IHorizonSession>();
        public HorizonEvent<IHorizonSession> Reconnected { get; } = new HorizonEvent<IHorizonSession>();
        public HorizonEvent<HorizonHotKey> HookedHotKeyPressed { get; } = new HorizonEvent<HorizonHotKey>();
        public HorizonEvent<IHorizonNetworkQualityState> NetworkQualityUpdated { get; } = new HorizonEvent<IHorizonNetworkQualityState>();

        // A Disconnected raised by any way, Disconnect() or the server, counts as the disconnection.
        public HorizonSession() => Disconnected.Handler += error => disconnected = true;

        public void Disconnect()
        {
            Calls.Add("Disconnect");
            // A session reports its disconnection once, as a real one does.
            if (!disconnected)
            {
                Disconnected.Raise(null);
            }
        }

        public void Logoff() => Calls.Add("Logoff");

        public void Reset() => Calls.Add("Reset");

        public void Restart() => Calls.Add("Restart");

        public void SendCAD() => Calls.Add("SendCAD");

        public void SendScreenCapture()
        {
            Calls.Add("SendScreenCapture");
            // There is no remote screen to capture, so the capture is done at once and capture is ready again.
            ScreenCaptureFunctionReady.Raise(true);
        }

        public void SetSessionEnabled(bool enabled) => Calls.Add($"SetSessionEnabled({enabled})");

        public void SetActivated(bool activated)
        {
            Calls.Add($"SetActivated({activated})");
            IsActivated = activated;
        }

        public void DisplayChanged() => Calls.Add("DisplayChanged");

        public void WorkAreaChanged() => Calls.Add("WorkAreaChanged");

        public void RemoteResolutionChanged(int width, int height) => Calls.Add($"RemoteResolutionChanged({width},{height})");

        public void RemoteDpiScalingChanged(int dpi) => Calls.Add($"RemoteDpiScalingChanged({dpi})");

        public void SetFitToViewer(bool fit) => Calls.Add($"SetFitToViewer({fit})");

        public void SetGeolocationRedirectionEnabled(bool enabled) => Calls.Add($"SetGeolocationRedirectionEnabled({enabled})");

        public bool ApplyFolderRedirectionSetting(HorizonFolderRedirectionSetting setting)
        {
            Calls.Add($"ApplyFolderRedirectionSetting({setting?.AccessRemovable},{string.Join(";", setting?.Directories ?? new List<string>())})");
            LastFolderRedirectionSetting = setting;
            return true;
        }

        public void SetWebrtcSharingPerm(HorizonWebrtcSharingResult result) => Calls.Add($"SetWebrtcSharingPerm({result?.token},{result?.permission})");

        public void CancelFileCopyPaste() => Calls.Add("CancelFileCopyPaste");

        public void CancelFileDragDrop() => Calls.Add("CancelFileDragDrop");
    }
}
