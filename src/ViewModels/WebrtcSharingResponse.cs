/*
 * Holds the reply to one WebRTC sharing request. The result carries the request's token, and the
 * permission set by the dialog is sent with it through the session, or not sent at all when no
 * session was given.
 */
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Remote.ViewModels
{
    public class WebrtcSharingResponse {
        private HorizonWebrtcSharingResult result;
        private IHorizonSession? session;
        public HorizonWebrtcSharingPerm WebrtcSharingPermission {
            get => this.result.permission;
            set => this.result.permission = value;
        }

        public void SetWebrtcSharingPerm() {
            session?.SetWebrtcSharingPerm(this.result);
        }

                public WebrtcSharingResponse(IHorizonSession? session, HorizonWebrtcSharingRequest request) {
            this.session = session;

            this.result = new HorizonWebrtcSharingResult();
            this.result.token = request.token;
        }
    }
}
