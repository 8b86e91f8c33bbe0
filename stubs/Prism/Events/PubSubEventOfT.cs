// Stand-in for Prism (Prism.Core): PubSubEvent<TPayload>, written from this module's callers.
using System;

namespace Prism.Events
{
    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread)
        {
            return InternalSubscribe(payload => action((TPayload)payload), threadOption);
        }

        public void Publish(TPayload payload) => InternalPublish(payload);
    }
}
