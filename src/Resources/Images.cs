using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using NationalInstruments;

namespace NationalInstruments.InstrumentFramework.CounterInput.Resources
{
    /// <summary>
    /// Images from this assembly's resources/images directory.
    /// </summary>
    public class Images
    {
		/// <summary>
		/// Static-only holder; the private constructor keeps instances from being created.
		/// </summary>
		private Images()
		{
		}
		/// <summary>
        /// Load a <see cref="BitmapImage"/> from the specified URI.
        /// </summary>
        /// <param name="name">The image name to load.</param>
        /// <returns>The loaded image, or <see langword="null"/> if the image does not exist.</returns>
        public static BitmapImage GetResource(string name)
        {
            // Declared outside the try so the stream result is usable after the catch returns.
            StreamResourceInfo streamInfo;
            try
            {
                // A missing resource raises IOException here, which is mapped to a null result
                // instead of an exception.
                streamInfo = Application.GetResourceStream(ResourceHelpers.MakeResourceUri(typeof(Images), name));
            }
            catch (IOException)
            {
                return null;
            }
            // Each call builds a new image, so repeated property reads load the stream again
            // rather than share a cached copy.
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = streamInfo.Stream;
            bitmapImage.EndInit();
            // Freezing makes the image read-only so it can be used from threads other than the one
            // that loaded it.
            bitmapImage.Freeze();
            return bitmapImage;
        }
        /// <summary>Relative resource source path for counterinput_32x32</summary> 
        public const string counterinput_32x32Source = "resources/images/counterinput_32x32.png"; 

        /// <summary>Gets the resource image counterinput_32x32</summary>
        public static BitmapImage counterinput_32x32
        {
            // Not cached; every read of this property decodes the file again and may return null
            // if the resource is absent.
            get { return GetResource(counterinput_32x32Source); }
        }
        /// <summary>Relative resource source path for counterinput_16x16</summary> 
        public const string counterinput_16x16Source = "resources/images/counterinput_16x16.png"; 

        /// <summary>Gets the resource image counterinput_16x16</summary>
        public static BitmapImage counterinput_16x16
        {
            get { return GetResource(counterinput_16x16Source); }
        }

     }
}
