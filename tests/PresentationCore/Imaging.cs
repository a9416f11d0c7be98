// Test-only stand-in for the imaging types of WPF's PresentationCore that the models and controllers name, so that
// InventoryItem, MediaController and MainController load under Mono. No part of the program.
using System.IO;

namespace System.Windows.Media
{
    public abstract class ImageSource : Freezable
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions
    {
        None = 0,
    }

    public enum BitmapCacheOption
    {
        OnLoad = 1,
    }

    public abstract class BitmapSource : ImageSource
    {
    }

    public class BitmapFrame : BitmapSource
    {
        public static BitmapFrame Create(Stream bitmapStream, BitmapCreateOptions createOptions, BitmapCacheOption cacheOption)
        {
            return new BitmapFrame();
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BitmapFrame();
        }
    }
}
