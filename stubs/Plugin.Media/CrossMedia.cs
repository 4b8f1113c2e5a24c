// Stand-in for Xam.Plugin.Media (CrossMedia): the phone's camera roll. A pick returns the file the
// host was told to offer (OfferedFile), else it is cancelled (null).
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static Media Current { get; } = new Media();
    }

    public class Media
    {
        /// <summary>Path of the picture the next pick returns; null cancels picks.</summary>
        public string OfferedFile { get; set; }

        public bool IsPickPhotoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) =>
            Task.FromResult(OfferedFile != null && File.Exists(OfferedFile) ? new MediaFile(OfferedFile) : null);
    }
}
