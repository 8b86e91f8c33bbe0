// Stand-in for ModernWpfUI: the enums this module uses, written from its callers.
namespace ModernWpf.Controls
{
    public enum ContentDialogButton
    {
        None,
        Primary,
        Secondary,
        Close
    }

    public enum ContentDialogResult
    {
        None,
        Primary,
        Secondary
    }

    public enum CommandBarOverflowButtonVisibility
    {
        Auto,
        Visible,
        Collapsed
    }
}
