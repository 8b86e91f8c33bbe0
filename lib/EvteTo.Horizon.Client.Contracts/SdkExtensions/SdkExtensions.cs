/*
 * Bridges SDK and Win32 values into WPF. ToSize copies a HorizonSize's width and height into a WPF
 * Size. GetFolderIconImageSource asks the shell for a path's small icon and turns the icon handle
 * into a frozen bitmap source.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Windows.Win32;
using Windows.Win32.UI.Shell;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.SdkExtensions
{
    public static class SizeExtensions
    {
        public static Size ToSize(this HorizonSize size) => new Size(size.Width, size.Height);
    }

    public static class ImageUtils
    {
        /// <summary>
        /// The shell's small icon for the folder, or null when the shell gives none.
        /// </summary>
        public static ImageSource GetFolderIconImageSource(string path)
        {
            var info = new SHFILEINFOW();
            // A zero return and a zero icon handle both mean there is nothing to convert, so no
            // handle needs destroying.
            if (PInvoke.SHGetFileInfo(path, 0, ref info, (uint)Marshal.SizeOf<SHFILEINFOW>(), PInvoke.SHGFI_ICON | PInvoke.SHGFI_SMALLICON) == 0 ||
                info.hIcon == 0)
            {
                return null;
            }

            try
            {
                var image = Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                // Freezing lets the bitmap be used from threads other than the one that created
                // it.
                image.Freeze();
                return image;
            }
            finally
            {
                // With SHGFI_ICON the caller owns the returned icon, so it is destroyed on every
                // path, including when the conversion throws.
                PInvoke.DestroyIcon(info.hIcon);
            }
        }
    }
}
