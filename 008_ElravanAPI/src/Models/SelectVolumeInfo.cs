/*
 * Immutable pairing of a database with a volume string and its display name, which
 * IVolumeExtensions.DisplayNameFromVolume derives once in the constructor.
 */
namespace Elravan.API.Models
{
    using Elravan.API.Data;

    public class SelectVolumeInfo
    {
        public SelectVolumeInfo(IDatabaseEBook database, string volume)
        {
            this.Database = database;
            this.Volume = volume;
            this.VolumeName = IVolumeExtensions.DisplayNameFromVolume(volume);
        }

        public IDatabaseEBook Database { get; }

        public string Volume { get; }

        public string VolumeName { get; }
    }
}
