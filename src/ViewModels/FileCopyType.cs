/*
 * Enum with two values, Clipboard and DnD, distinguishing kinds of file copy.
 */
namespace EvteTo.Horizon.Client.Remote.ViewModels
{
    public enum FileCopyType
    {
        Clipboard,
        DnD
    }
}
