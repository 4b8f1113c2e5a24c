// Stand-in for Xam.Plugin.Media's abstractions: pick options and the picked file.
using System.IO;

namespace Plugin.Media.Abstractions
{
    public enum MediaPickerModalPresentationStyle
    {
        OverFullScreen
    }

    public class PickMediaOptions
    {
        public int MaxWidthHeight { get; set; }

        public MediaPickerModalPresentationStyle ModalPresentationStyle { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path) => Path = path;

        public string Path { get; }

        /// <summary>The offered file carries no rotation to undo, so this is its content.</summary>
        public Stream GetStreamWithImageRotatedForExternalStorage() => File.OpenRead(Path);
    }
}
