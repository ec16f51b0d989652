// Stand-in for the WPF types that the plug-in uses. WPF cannot load on these machines and nothing
// is drawn: these are empty shells that let the plug-in's resource code run.
using System;
using System.IO;
using NationalInstruments;

namespace System.Windows
{
    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }

        public double Height { get; }
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch
    }

    public static class Application
    {
        /// <summary>
        /// Opens the resource that a pack URI names; a missing resource is an IOException.
        /// </summary>
        public static Resources.StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            var stream = ResourceHelpers.OpenResource(uriResource) ?? throw new IOException(uriResource.ToString());
            return new Resources.StreamResourceInfo(stream);
        }
    }
}

namespace System.Windows.Resources
{
    public sealed class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream)
        {
            Stream = stream;
        }

        public Stream Stream { get; }
    }
}

namespace System.Windows.Media
{
    public abstract class ImageSource
    {
        public double Width { get; protected set; }

        public double Height { get; protected set; }

        public bool IsFrozen { get; private set; }

        public void Freeze()
        {
            IsFrozen = true;
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public sealed class BitmapImage : ImageSource
    {
        public Stream StreamSource { get; set; }

        public void BeginInit()
        {
        }

        /// <summary>
        /// Reads the image size from the PNG header of the stream.
        /// </summary>
        public void EndInit()
        {
            var header = new byte[24];
            StreamSource.ReadExactly(header, 0, header.Length);
            Width = (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19];
            Height = (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23];
        }
    }
}
