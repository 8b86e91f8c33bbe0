// Stand-in for Prism (Prism.Core): ThreadOption, written from this module's callers.
namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread
    }
}
