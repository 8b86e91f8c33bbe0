// Stand-in for Prism (Prism.Core): PubSubEvent without payload, written from this module's callers.
using System;

namespace Prism.Events
{
    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread)
        {
            return InternalSubscribe(_ => action(), threadOption);
        }

        public void Publish() => InternalPublish(null);
    }
}
