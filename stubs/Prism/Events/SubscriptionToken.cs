// Stand-in for Prism (Prism.Core): SubscriptionToken, written from this module's callers.
using System;
using System.Threading;

namespace Prism.Events
{
    public sealed class SubscriptionToken : IDisposable
    {
        private Action<SubscriptionToken> unsubscribe;

        public SubscriptionToken(Action<SubscriptionToken> unsubscribe)
        {
            this.unsubscribe = unsubscribe;
        }

        public void Dispose()
        {
            // Only the first Dispose removes the subscription.
            Interlocked.Exchange(ref unsubscribe, null)?.Invoke(this);
        }
    }
}
