// Stand-in for the remote-display SDK: the session interface that the client hands to the module.
using System.Collections.Generic;

namespace EvteTo.Horizon.Client.SDK
{
    public interface IHorizonSession
    {
        string Id { get; }
        string Name { get; }
        bool IsDesktop { get; }
        bool IsApplication { get; }
        bool IsCollaboration { get; }
        bool IsFullscreen { get; set; }
        bool IsMultimon { get; set; }
        IList<int> Monitors { get; set; }
        HorizonSize InitialViewSize { get; }
        int AppSignInWindowTimeout { get; } // seconds
        bool IsActivated { get; }
        bool CanReset { get; }
        bool CanRestart { get; }
        bool ScreenCaptureEnabled { get; }

        void Disconnect();
        void Logoff();
        void Reset();
        void Restart();
        void SendCAD();
        void SendScreenCapture();
        void SetSessionEnabled(bool enabled);
        void SetActivated(bool activated);
        void DisplayChanged();
        void WorkAreaChanged();
        void RemoteResolutionChanged(int width, int height);
        void RemoteDpiScalingChanged(int dpi);
        void SetFitToViewer(bool fit);
        void SetGeolocationRedirectionEnabled(bool enabled);
        bool ApplyFolderRedirectionSetting(HorizonFolderRedirectionSetting setting);
        void SetWebrtcSharingPerm(HorizonWebrtcSharingResult result);
        void CancelFileCopyPaste();
        void CancelFileDragDrop();

        HorizonEvent<IHorizonSession> Connected { get; }
        HorizonEvent<string> Disconnected { get; } // the error text
        HorizonEvent<bool> VisibilityChanged { get; }
        HorizonEvent<bool> GrabStateChanged { get; }
        HorizonEvent<int> FileCopyPasteProgress { get; }
        HorizonEvent<int> FileCopyPasteError { get; } // error code
        HorizonEvent<int> FileDragDropProgress { get; }
        HorizonEvent<int> FileDragDropError { get; }
        HorizonEvent<HorizonFolderRedirectionMode> FolderRedirectionReady { get; }
        HorizonEvent<bool> ScreenCaptureFunctionReady { get; }
        HorizonEvent<IHorizonSession> GeolocationRedirectionRequested { get; }
        HorizonEvent<HorizonWebrtcSharingRequest> WebrtcSharingPermRequested { get; }
        HorizonEvent<HorizonAppSignInWindowRequest> ShowAppSignInWindow { get; }
        HorizonEvent<IHorizonSession> Reconnecting { get; }
        HorizonEvent<IHorizonSession> Reconnected { get; }
        HorizonEvent<HorizonHotKey> HookedHotKeyPressed { get; }
        HorizonEvent<IHorizonNetworkQualityState> NetworkQualityUpdated { get; }
    }
}
