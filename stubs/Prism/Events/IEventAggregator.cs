// Stand-in for Prism (Prism.Core): IEventAggregator, written from this module's callers.
namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}
