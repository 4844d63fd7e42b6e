/*
 * Builds WPF image sources from a resource path or from a GDI icon handle.
 */
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TelviTia.Common.Utilities;

namespace TelviTia.Media.Utilities
{
    public abstract class ImageUtils
    {
        /// <summary>
        /// Loads an image from a resource path; limitToAssembly ties the path to the calling assembly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ImageSource getImageSourceFromResource(string relativePath, bool limitToAssembly)
        {
            // Leading slashes and backslashes are trimmed before the path is resolved. NoInlining
            // keeps this method in its own stack frame, so GetCallingAssembly reports the method
            // that actually called it.
            return new BitmapImage(Utils.getAbsoluteResourceUri(relativePath.TrimStart('/', '\\'), limitToAssembly, Assembly.GetCallingAssembly().GetName()));
        }

        public static ImageSource getImageSourceFromIcon(Icon icon)
        {
            // Int32Rect.Empty and the empty size options take the whole icon at its own size.
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
