/*
 * Builds the small prompt, progress and response view models directly, without the Rig's window
 * view model, and checks what each one sends to the HorizonSession when it is closed or answers.
 * xUnit makes a new instance of the class for each test, so each test gets a fresh Rig and the
 * session's Calls log starts empty.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using EvteTo.Horizon.Client.Remote.ViewModels;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Remote.Tests
{
    public class PromptTests
    {
        private readonly Rig rig = new Rig();

        // Closing the progress window cancels the copy once; the error text follows the copy type.
        [Theory]
        [InlineData(false, "CancelFileCopyPaste", "FileCopyError.Text")]
        [InlineData(true, "CancelFileDragDrop", "DragAndDropError.Text")]
        public void FileCopyCancelsOnceAndNamesItsError(bool dragDrop, string cancel, string error)
        {
            // Drag and drop maps to FileCopyType.DnD and anything else to Clipboard, matching the
            // pairs in the InlineData rows above.
            var type = dragDrop ? FileCopyType.DnD : FileCopyType.Clipboard;
            var progress = new FileCopyProgressWindowViewModel(rig.HzSession, NullLogger.Instance, type);

            progress.CloseWindowCommand.Execute();
            progress.CloseWindowCommand.Execute();

            // Calls must equal the one-element array, so a second cancel, or any other logged
            // session call made by construction or close, fails the test.
            Assert.Equal(new[] { cancel }, rig.HzSession.Calls);
            // The error view model gets the FakeLocalizer, which returns keys unchanged, so Error
            // is compared with the bare key.
            Assert.Equal(error, new FileCopyErrorWindowViewModel(rig.Localizer, type, rig.HzSession).Error);
        }

        // Closing the drive prompt applies the shared folders from the preference.
        [Fact]
        public void DrivePromptCloseAppliesTheSharedFolders()
        {
            // These assignments persist only because the Rig set up all properties on the
            // preference mock.
            rig.Preference.Object.SharingAccessRemovable = true;
            rig.Preference.Object.SharingDirectories = new[] { "C:\\home", "D:\\work" };
            var prompt = new DriveSharingPromptDialogViewModel(rig.Preference.Object, rig.HzSession);

            prompt.CloseWindowCommand.Execute();

            Assert.True(rig.HzSession.LastFolderRedirectionSetting.AccessRemovable);
            Assert.Equal(new[] { "C:\\home", "D:\\work" }, rig.HzSession.LastFolderRedirectionSetting.Directories);
        }

        // Closing the location prompt applies the stored choice.
        [Fact]
        public void LocationPromptCloseAppliesTheStoredChoice()
        {
            // The prompt is built before the preference changes, so getting True and then False
            // shows that each close reads the current value rather than one captured at
            // construction.
            var prompt = new GeolocationSharingPromptViewModel(rig.Preference.Object, rig.HzSession);

            rig.Preference.Object.GeoSharingAllowed = true;
            prompt.CloseWindowCommand.Execute();
            rig.Preference.Object.GeoSharingAllowed = false;
            prompt.CloseWindowCommand.Execute();

            Assert.Equal(new[] { "SetGeolocationRedirectionEnabled(True)", "SetGeolocationRedirectionEnabled(False)" }, rig.HzSession.Calls);
        }

        // The answer that reaches the session carries the request's token with the permission.
        [Fact]
        public void MediaSharingResponseCarriesTheRequestToken()
        {
            // The request carries token "t-7", which must appear in the logged call.
            var response = new WebrtcSharingResponse(rig.HzSession, new HorizonWebrtcSharingRequest { token = "t-7" });

            response.WebrtcSharingPermission = HorizonWebrtcSharingPerm.DENY;
            // Setting the property alone sends nothing; only this call reaches the session,
            // carrying the token and the chosen permission.
            response.SetWebrtcSharingPerm();

            Assert.Equal(new[] { "SetWebrtcSharingPerm(t-7,DENY)" }, rig.HzSession.Calls);
        }
    }
}
