// Stand-in for ModernWpfUI: ContentDialogClosingEventArgs and TypedEventHandler, written from this module's callers.
using System;

namespace ModernWpf.Controls
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    public class ContentDialogClosingEventArgs : EventArgs
    {
    }
}
