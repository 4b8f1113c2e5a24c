using System;
using System.IO;

namespace DorvaLix.Core
{
    /// <summary>
    /// This class can accept a dropped file event properties and
    /// turn them into a useful object that allows allows handling
    /// a drop from a desktop event.
    /// 
    /// This object can be used to initialize the object from a filename (string)
    /// or a Stream (FileStream, MemoryStream etc) but it can also be used
    /// in a DragDrop event where DragEventArgs.Data is a DataObcject and
    /// DataObject.GetFileDropList and DataObject.GetDataStream can be
    /// used to initialize this object in the DragDrop event implementation.
    /// 
    /// This code only provides the basics to initialize the object,
    /// but does not provide any UI logic itself.
    /// </summary>
    public class DroppedFileInfo : IDisposable
    {
        public DroppedFileInfo()
        {
        }

        /// <summary>
        /// Constructor to initialize based on a string file name
        /// </summary>
        /// <param name="fileName"></param>
        public DroppedFileInfo(string fileName)
        {
            FileName = fileName;
            // The stream is opened right away, so a missing file throws here; a blank name leaves
            // FileStream null.
            if (!String.IsNullOrWhiteSpace(fileName))
                FileStream = File.OpenRead(fileName);

            // Only the filename constructor owns the stream; a stream passed in through the
            // property is never disposed by this object.
            _willDispose = true;
        }

        #region IDisposable
        private bool _disposed = false;
        private readonly bool _willDispose = false;

        ~DroppedFileInfo()
        {
            // The finalizer disposes nothing managed; the stream gets closed only through
            // Dispose().
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                if (_willDispose && FileStream != null)
                    FileStream.Dispose();
            }

            _disposed = true;
        }
        #endregion
        
        /// <summary>
        /// Original filename
        /// </summary>
        string _fileName;


        /// <summary>
        /// The file dropped or selected
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                // Changing the name clears the cached extension so it is read again.
                _ext = null;
            }
        }


        string _ext;
        /// <summary>
        /// Property that always returns a lower case file extension
        /// and caches the value once retrieved so it only parses
        /// the FileName string one time.
        /// </summary>
        public string Extension
        {
            get {
                // A name with no extension caches an empty string, which also counts as cached.
                if (_ext == null)
                    _ext = Path.GetExtension(FileName)?.ToLower();
                    
                return _ext;
            }
        }

        /// <summary>
        /// Drag Drop stream data
        /// </summary>
        public Stream FileStream { get; set; }
    }    
}
