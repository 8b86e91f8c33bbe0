// Stand-in for the remote-display SDK: the event type that every session event uses.
using System;

namespace EvteTo.Horizon.Client.SDK
{
    public class HorizonEvent<T>
    {
        public event Action<T> Handler;

        public void Raise(T value) => Handler?.Invoke(value);
    }
}
