/*
 * Holds the localization key string used for a dialog's title.
 */
namespace EvteTo.Horizon.Client.Controls.Dialogs
{
    public static class DialogLocalizationKeys
    {
        public const string Title = "Dialog.Title";
    }
}
