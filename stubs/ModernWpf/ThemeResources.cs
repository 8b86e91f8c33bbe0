// Stand-in for ModernWpfUI: the theme resources an application merges into its own, holding only the brush this module names.
using System.Windows;
using System.Windows.Media;

namespace ModernWpf
{
    public class ThemeResources : ResourceDictionary
    {
        public ThemeResources()
        {
            // A half-transparent page background, used as the backdrop behind detached dialogs.
            this["SystemControlPageBackgroundMediumAltMediumBrush"] = new SolidColorBrush(Color.FromArgb(0x99, 0xFF, 0xFF, 0xFF));
        }
    }
}
