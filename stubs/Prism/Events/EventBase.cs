// Stand-in for Prism (Prism.Core): EventBase, written from this module's callers.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Prism.Events
{
    public abstract class EventBase
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        public SynchronizationContext SynchronizationContext { get; set; }

        protected SubscriptionToken InternalSubscribe(Action<object> action, ThreadOption threadOption)
        {
            var token = new SubscriptionToken(Unsubscribe);
            lock (subscriptions)
            {
                // The action is held by a strong reference; Prism's Subscribe keeps weak
                // references by default.
                subscriptions.Add(new Subscription(token, action, threadOption));
            }

            return token;
        }

        protected void InternalPublish(object payload)
        {
            Subscription[] snapshot;
            lock (subscriptions)
            {
                snapshot = subscriptions.ToArray();
            }

            foreach (var subscription in snapshot)
            {
                var action = subscription.Action;
                switch (subscription.ThreadOption)
                {
                    // With no context, this stub runs UIThread subscribers inline on the
                    // publisher's thread; Prism instead throws InvalidOperationException when such
                    // a subscription is made.
                    case ThreadOption.UIThread when SynchronizationContext != null:
                        SynchronizationContext.Post(_ => action(payload), null);
                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }

        private void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        private sealed record Subscription(SubscriptionToken Token, Action<object> Action, ThreadOption ThreadOption);
    }
}
