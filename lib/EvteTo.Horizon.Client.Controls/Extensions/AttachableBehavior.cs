/*
 * AttachableBehavior keeps one reference to the element it was last attached to, as long as that
 * element is of type T. It hands that element out cast to any requested class type.
 */
using System.Windows;

namespace EvteTo.Horizon.Client.Controls.Extensions
{
    /// <summary>
    /// Lets a view model reach the element a view attached it to (see Attach.Behavior).
    /// </summary>
    public interface IAttachableBehavior
    {
        void Attach(DependencyObject element);

        void Detach();

        T GetAssociatedObject<T>() where T : class;
    }

    public class AttachableBehavior<T> : IAttachableBehavior where T : DependencyObject
    {
        private T associatedObject;

        public void Attach(DependencyObject element)
        {
            // An element of another type is ignored, and the previously associated element stays.
            if (element is T typed)
            {
                associatedObject = typed;
            }
        }

        public void Detach()
        {
            associatedObject = null;
        }

        public TOut GetAssociatedObject<TOut>() where TOut : class
        {
            // Returns null after Detach, before any Attach, or when the element is not a TOut.
            return associatedObject as TOut;
        }
    }
}
