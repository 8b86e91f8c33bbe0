using System;
using System.Windows.Threading;

namespace EvteTo.Horizon.Client.Controls.Extensions
{
    public static class SafeDispatcher
    {
        /// <summary>
        /// Posts the action to the owner's dispatcher, unless there is no owner or its dispatcher
        /// is shutting down or has shut down. Exceptions thrown by the action are not caught.
        /// </summary>
        public static void BeginInvoke(DispatcherObject owner, Action action)
        {
            var dispatcher = owner?.Dispatcher;
            if (dispatcher == null || dispatcher.HasShutdownStarted || dispatcher.HasShutdownFinished)
            {
                return;
            }

            dispatcher.BeginInvoke(action);
        }
    }
}
