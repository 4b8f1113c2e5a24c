using System;
using System.Linq;
using System.Text;
using System.IO;

namespace DorvaLix.Core
{
    /// <summary>
    /// Represents extensions for file system handling.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Creates a safe version of the given file name, removing any characters that are not safe for use in file names.
        /// </summary>
        /// <param name="requestedName"></param>
        /// <param name="safeForWeb"></param>
        /// <returns></returns>
        public static string CreateSafeFilename(string requestedName, bool safeForWeb = false)
        {
            // Error checking...
            if (string.IsNullOrEmpty(requestedName))
                throw new ArgumentException("Requested file name cannot be blank.", "requestedName");

            // Invalid characters are dropped, not replaced, so the result can be empty. The
            // invalid set from GetInvalidFileNameChars depends on the operating system.
            StringBuilder sb = new StringBuilder();

            // Get a set of invalid file name characters...
            var invalidChars = Path.GetInvalidFileNameChars().ToList();

            // If the file name should be safe on the web, add additional characters
            // that are not allowed to be shown...
            if (safeForWeb)
            {
                // Some of these may already be in the platform list. Duplicates only lengthen the
                // scan.
                invalidChars.Add('<');
                invalidChars.Add('>');
                invalidChars.Add('*');
                invalidChars.Add('%');
                invalidChars.Add('&');
            }

            int length = requestedName.Length;
            for (int i = 0; i < length; i++)
            {
                char c = requestedName[i];

                // Loop through the invalid chars...
                bool found = false;
                foreach (char ch in invalidChars)
                {
                    if (ch == c)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                    sb.Append(c);
            }

            // Return the new name...
            return sb.ToString();
        }

        /// <summary>
        /// Finds the next availble file name that most closely relates to the requested by appending an incremental value to the name.
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="preferredFileName"></param>
        /// <returns></returns>
        public static string GetNextAvailableFileName(string folderPath, string preferredFileName)
        {
            // Split the name and extension...
            string nameOnly = Path.GetFileNameWithoutExtension(preferredFileName);
            // The counter goes between name and extension with no separator. For example,
            // "report.txt" becomes "report1.txt", then "report2.txt".
            string extOnly = Path.GetExtension(preferredFileName);

            int counter = 1;
            string result = preferredFileName;
            while (File.Exists(Path.Combine(folderPath, result)))
            {
                // Only the last extension is split off, so "a.tar.gz" becomes "a.tar1.gz".
                result = $"{nameOnly}{counter}{extOnly}";
                counter++;
            }
            return result;
        }
 
		/// <summary>
		/// Determines if the file name refers to the known image types...
		/// </summary>
		/// <see href="https://en.wikipedia.org/wiki/Comparison_of_graphics_file_formats"/>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static bool IsFileAnImage(string fileName)
		{
		    // Matched by extension only, case-insensitively via ToLower. File content is not
		    // inspected.
		    switch (Path.GetExtension(fileName).ToLower())
		    {
                case ".ani":     // Animated cursor
                case ".anim":    // JPEG or PNG animation
                case ".apng":
                case ".art":     // raster graphics file format, used mostly on AOL
                case ".bmp":     // Microsoft Windows bitmap image file
                case ".bsave":   // BEST image format
                case ".cal":     // CALS Raster
                case ".cin":     // Kodak bitmap file
                case ".cpc":     // Captain Painter
                case ".cpt":     // Corel PHOTO-PAINT image
                case ".dpx":     // Digital Picture Exchange
                case ".ecw":     // Enhanced Compression Wavelet
                case ".exr":     // OpenEXR
                case ".fits":    // FITS
                case ".flic":    // Autodesk Animator
                case ".fpx":     // FlashPix
                case ".gif":     // Graphics Interchange Format
                case ".hdri":    // Radiance
                case ".hevc":    // High Efficiency Video Coding
                case ".icer":    // ICER
                case ".icns":    // Apple Icon Image
                case ".ico":     // ICO file format
                case ".ics":     // UniForum raster graphics image file format
                case ".ilbm":    // Amiga IFF (Interchange File Format)
                case ".jbig":    // Joint Bi-level Image Experts Group
                case ".jbig2":   // explicit subformat-specifying JBIG filenames
                case ".jng":     // JPEG Network Graphics
                case ".jpeg":    // JPEG
                case ".jpg":
                case ".mng":     // multiple-image JPEG
                case ".miff":    // ImageMagick, the synthetic low-computation image language MPPL
                case ".pam":     // Portable Arbitrary Map
                case ".pbm":     // Portable bitmap
                case ".pgm":     // Portable graymap
                case ".ppm":     // Portable pixmap
                case ".pnm":     // Portable x Map
                case ".pcx":     // PiCture eXchange
                case ".pgf":     // Progressive Graphics File
                case ".pictor":  // PICtor
                case ".png":     // Portable Network Graphics
                case ".psb":     // Adobe Large Document
                case ".psp":     // Paint Shop Pro image
                case ".qtvr":    // QuickTime VR
                case ".tif":     // Tagged Image File Format
                case ".tiff":
                case ".sgi":     // Silicon Graphics Image
                case ".tga":     // Truevision TGA
                case ".wbmp":    // Wireless Application Protocol Bitmap
                case ".webp":    // WebP
                case ".xbm":     // X BitMap
                case ".xcf":     // GIMP
                case ".xpm":     // X PixMap
                case ".xwd":     // X Window Dump
                    return true;

                // Camera raw formats also count as images.
                case ".ciff":    // Camera Image File Format
                case ".dng":     // Digital Negative
                case ".raw":
                    return true;

                // Vector and metafile formats also count as images.
                case ".emf":     // Enhanced Metafile
                case ".svg":
                case ".vml":     // Vector Markup Language
                case ".wmf":     // Windows Metafile
                    return true;
                
		        default:
		            return false;		            
		    }
		}

        /// <summary>
        /// Determines if the file name refers to known video types...
        /// </summary>
        /// <see href="https://en.wikipedia.org/wiki/Comparison_of_video_container_formats"/>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsFileAVideo(string fileName)
        {
            // Null or blank names return false before the extension is read.
            if (string.IsNullOrWhiteSpace(fileName))
                return false;

            string extension = Path.GetExtension(fileName).ToLower();
            switch (extension)
            {
                case ".3g2":
                case ".3gp":
                case ".asf":
                case ".asx":
                case ".avi":
                case ".flv":
                case ".mov":
                case ".mp4":
                case ".mpg":
                case ".rm":
                case ".srt":
                case ".swf":
                case ".vob":
                case ".wmv":
                    return true;
            }            

            // Don't process the rest
            return false;
        }
    }
}
