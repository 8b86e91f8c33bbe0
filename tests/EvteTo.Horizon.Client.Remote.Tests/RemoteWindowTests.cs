/*
 * Builds the remote window view model through the Rig and checks where its toolbar commands, hot
 * keys and aggregator events end up. Effects are observed in three places: the HorizonSession's
 * Calls log, Moq Verify on the service mocks, and subscribers on the Rig's EventAggregator.
 * Because the Rig runs subscribers during Publish, each assertion can follow right after the step
 * that causes it.
 */
using Moq;
using Xunit;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.UI.Contracts;

namespace EvteTo.Horizon.Client.Remote.Tests
{
    public class RemoteWindowTests
    {
        private readonly Rig rig = new Rig();

        // Toolbar actions and hot keys reach the session, the services and the client.
        [Fact]
        public void ToolbarActionsReachTheSessionAndTheServices()
        {
            // This dialog's IsWindow is true, so the second SettingsCommand sees a window still
            // open; the assertions then expect one ShowDialog and one Activate.
            var dialog = Mock.Of<IDialogWindowEx>(d => d.IsWindow);
            rig.SettingsView.Setup(s => s.ShowDialog(It.IsAny<IServer>(), SettingType.Session, "Desktop")).Returns(dialog);
            // SetupProperty starts IsBackground at true and keeps whatever the view model assigns,
            // so the assertion below can see it set to false.
            rig.ServerService.SetupProperty(s => s.IsBackground, true);
            var shown = 0;
            // The subscription is made before Create and uses the publisher thread, so every
            // publish counts at once.
            rig.Events.GetEvent<ClientShowEvent>().Subscribe(() => shown++);
            var vm = rig.Create();

            vm.SendCADCommand.Execute();
            vm.SettingsCommand.Execute();
            vm.SettingsCommand.Execute();
            // The IsBackground and shown assertions below are what check this command.
            vm.SwitchToOtherDesktopCommand.Execute();
            // Key 9 with modifier 4 must reach the hot key service paired with rig.Session, the
            // FakeSession, not the HorizonSession.
            rig.HzSession.HookedHotKeyPressed.Raise(new HorizonHotKey { key = 9, modifier = 4 });

            // SendCAD is the only logged call, so neither the settings, the switch nor the hot key
            // leaves a logged call on the HorizonSession.
            Assert.Equal(new[] { "SendCAD" }, rig.HzSession.Calls);
            rig.SettingsView.Verify(s => s.ShowDialog(It.IsAny<IServer>(), SettingType.Session, "Desktop"), Times.Once);
            Mock.Get(dialog).Verify(d => d.Activate(), Times.Once);
            Assert.False(rig.ServerService.Object.IsBackground);
            Assert.Equal(1, shown);
            rig.HotKeys.Verify(h => h.HotKeyPressed(rig.Session, 9, 4), Times.Once);
        }

        /// <summary>
        /// Of the four entitlements only the last, a plain FakeSession with the default Id
        /// "desktop-1", is this desktop; another Id, an application or a collaboration session is
        /// ignored, so eight publishes leave two calls.
        /// </summary>
        [Fact]
        public void ResolutionAndDpiReachTheSessionOnlyForThisDesktop()
        {
            // Create is called only so the view model subscribes to the aggregator; without it
            // nothing would receive the events.
            rig.Create();
            var entitlements = new[]
            {
                new FakeSession { Id = "other" },
                new FakeSession { IsApplication = true },
                new FakeSession { IsCollaboration = true },
                new FakeSession(),
            };

            foreach (var entitlement in entitlements)
            {
                rig.Events.GetEvent<RemoteResolutionChangedEvent>().Publish(new RemoteResolutionChangedEventArgs { Entitlement = entitlement, Width = 800, Height = 600 });
                rig.Events.GetEvent<RemoteDpiScalingChangedEvent>().Publish(new RemoteDpiScalingChangedEventArgs { Entitlement = entitlement, DPI = 144 });
            }

            // The calls appear in publish order, resolution then DPI, both from the matching last
            // entitlement.
            Assert.Equal(new[] { "RemoteResolutionChanged(800,600)", "RemoteDpiScalingChanged(144)" }, rig.HzSession.Calls);
        }

        // The capture button follows the session's readiness.
        [Fact]
        public void ScreenCaptureButtonFollowsTheSession()
        {
            var vm = rig.Create();

            // Raising false and then true checks both directions, so the final assertion can't
            // pass on a starting value alone.
            rig.HzSession.ScreenCaptureFunctionReady.Raise(false);
            Assert.False(vm.ScreenCaptureUIEnabled);
            rig.HzSession.ScreenCaptureFunctionReady.Raise(true);
            Assert.True(vm.ScreenCaptureUIEnabled);
        }
    }
}
