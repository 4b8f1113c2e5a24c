/*
 * Runs the first-launch setup that replaces the local e-book Couchbase Lite database with a copy
 * unpacked from an embedded zip, while a slideshow of embedded images plays. Activation, or the
 * retry command, runs DoDownloadAsync. It deletes the existing database, extracts the archive into
 * a temp folder on a background task, copies the result into Settings.EBookPath, removes the temp
 * folder, records the volume in settings and opens the main page. Zip progress events turn the
 * bytes extracted and the total archive size into PercentComplete. A 15-second timer advances
 * SelectedSlide until IsComplete is set, and bound properties are updated through MainThread.
 */
using DorvaLix.Core.ViewModels;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Directory = System.IO.Directory;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using Elravan.API.Data;
using Elravan.Couchbase;
using Xamarin.Essentials;
using Xamarin.Forms;
using Elravan.Couchbase.Data;

namespace Elravan.Mobile.ViewModel.Init
{
    public class InitModel : ViewModelBase
    {
        #region Private Fields

        private double _percentComplete;
        private ulong _bytesDownloaded;
        private bool _isComplete;
        private int _selectedSlide;
        /// <summary>
        /// Created on the first download attempt and reused on retries; it is stopped only after a
        /// successful copy.
        /// </summary>
        private Timer _timer;

        #endregion //Private Fields

        #region Public Properties

        /// <summary>
        /// Holds the embedded "InitImages" resources in the numeric order read from their names.
        /// </summary>
        public ObservableCollection<ImageSource> Slides { get; } = new ObservableCollection<ImageSource>();

        #endregion //Public Properties

        #region Constructor

        public InitModel()
        {
            //All available images need to be added to Slides
            ContinueCommand = new Command(() =>
            {
                ((App)Xamarin.Forms.Application.Current).SetMainPage();
            });

            // A retry runs the whole sequence again, including deleting the database.
            RetryCommand = new Command(async () =>
            {
                await DoRetry();
            });

            NeedsConnectivity = false;
            IsConnected = true;

            var assembly = GetType().GetTypeInfo().Assembly;
            var found = new Dictionary<int, ImageSource>();

            // The slide number is the two characters just before the last dot, so
            // "InitImages.slide03.png" gives "03", which becomes 3. int.Parse throws if those
            // characters are not digits, and Dictionary.Add throws if two images share a number.
            foreach (var resource in assembly.GetManifestResourceNames())
            {
                if (resource.Contains("InitImages"))
                {
                    var dotIndex = resource.LastIndexOf('.');
                    var num = int.Parse(resource.Substring(dotIndex - 2, 2));
                    found.Add(num, ImageSource.FromResource(resource, assembly));
                }
            }

            // Sorting by key makes the slide order follow the numbers, not the order in which the
            // resources are listed.
            foreach (var kv in found.OrderBy(kv => kv.Key))
            {
                Slides.Add(kv.Value);
            }


        }

        #endregion //Constructor

        #region Public Properties

        public double PercentComplete
        {
            get => _percentComplete;
            set => SetProperty(ref _percentComplete, value);
        }

        public UInt64 BytesDownloaded
        {
            get => _bytesDownloaded;
            set => SetProperty(ref _bytesDownloaded, value);
        }

        public bool IsComplete
        {
            get => _isComplete;
            set => SetProperty(ref _isComplete, value);
        }

        public int SelectedSlide
        {
            get => _selectedSlide;
            set => SetProperty(ref _selectedSlide, value);
        }

        public string Volume => Database.CurrentVolume;

        /// <summary>
        /// Computed again on every read from the current Volume string.
        /// </summary>
        public int BookYear => new BookVolume { Volume = Volume }.BookYearFromVolume();

        public Command RetryCommand { get; }
        public Command ContinueCommand { get; }

        #endregion //Public Properties

        #region Protected Properties

        /// <summary>
        /// The sum of UncompressedSize over every archive entry, used as the denominator for
        /// PercentComplete.
        /// </summary>
        protected long TotalArchiveSize { get; set; }

        /// <summary>
        /// Bytes of entries already finished; the entry in progress is added separately in
        /// Archive_ExtractProgress.
        /// </summary>
        protected long TotalBytesExtracted { get; set; }


        #endregion

        #region Public Methods

        /// <summary>
        /// DoDownloadAsync sets IsActivated near its start, so later activations return early even
        /// after a failure; RetryCommand is the way to run it again.
        /// </summary>
        public async override Task Activated(object sender = null)
        {
            if (IsActivated)
                return;

            await DoDownloadAsync();
        }


        #endregion //Public Methods

        #region Protected Methods

        protected async Task DoRetry()
        {
            await DoDownloadAsync();
        }

        #endregion //Protected Methods

        #region Private Methods

        private async Task DoDownloadAsync()
        {
            // Posted to the UI thread because this method continues on a background task for the
            // extraction.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                CanRetry = false;
                IsBusy = true;
            });
            try
            {
                // Keeps the device awake while the long extraction and copy run.
                if (!DeviceDisplay.KeepScreenOn)
                {
                    DeviceDisplay.KeepScreenOn = true;
                }
                IsActivated = true;

                if (_timer == null)
                {
                    // AutoReset makes the timer fire every 15 seconds, not once.
                    _timer = new Timer(15 * 1000)
                    {
                        AutoReset = true
                    };
                    _timer.Elapsed += Timer_Elapsed;
                    _timer.Start();
                }

                #region Delete the existing database
                {
                    // Opens the database by its configured name in the e-book folder and then
                    // deletes it, so Database.Copy below starts with no existing database at that
                    // location.
                    var db = new global::Couchbase.Lite.Database(Database.Current.EBookCB.DatabaseName, new global::Couchbase.Lite.DatabaseConfiguration
                    {
                        Directory = Settings.EBookPath
                    });
                    var path = db.Path;
                    db.Delete();
                }
                #endregion

                // Extraction and copying run off the UI thread. Because the task is awaited, any
                // exception inside it reaches the catch below.
                await Task.Run(() =>
                {
                    #region Copy the db to a temp directory
                    var assembly = typeof(Settings).Assembly;
                    var stream = assembly.GetManifestResourceStream("Elravan.Mobile.Assets.EBook.db.zip");

                    // A missing resource ends in the catch block and is reported through SetError.
                    if (stream == null)
                    {
                        throw new Exception("Embedded database file not found.");
                    }

                    var tmpDir = Path.Combine(Settings.EBookPath, "temp");
                    // Clearing the old temp folder keeps files from an earlier, interrupted
                    // attempt out of the new copy.
                    if (Directory.Exists(tmpDir))
                    {
                        Directory.Delete(tmpDir, true);
                    }

                    using (var archive = ZipFile.Read(stream))
                    {
                        archive.ExtractProgress += Archive_ExtractProgress;
                        archive.ZipError += Archive_ZipError;
                        // Every size is summed before any entry is extracted, so progress has a
                        // fixed total from the first event.
                        foreach (var entry in archive.Entries)
                        {
                            TotalArchiveSize += entry.UncompressedSize;
                        }
                        foreach (var entry in archive.Entries)
                        {
                            entry.Extract(tmpDir, ExtractExistingFileAction.OverwriteSilently);
                        }
                    }
                    if (!tmpDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        tmpDir += Path.DirectorySeparatorChar;
                    }

                    #endregion

                    #region Create the new database and copy/replace the existing content with the content from the temp.

                    // Copies the extracted database from the temp folder into Settings.EBookPath
                    // under the current e-book database name.
                    global::Couchbase.Lite.Database.Copy(tmpDir ?? "", Database.Current.EBookCB.DatabaseName, new global::Couchbase.Lite.DatabaseConfiguration
                    {
                        Directory = Settings.EBookPath
                    });

                    #endregion

                    #region Clean it all up.
                    Directory.Delete(tmpDir, true);
                    #endregion

                });
                // CurrentVolume is a string, so this takes its first character as the volume in
                // use.
                Database.Current.Volume = Database.CurrentVolume[0];
                Settings.VolumeNeedsDownload = false;
                Settings.VolumeInUse = Database.Current.Volume;
                // Stopping the timer freezes the slideshow; Timer_Elapsed also checks IsComplete.
                _timer?.Stop();
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    IsComplete = true;
                });

                (Xamarin.Forms.Application.Current as App).SetMainPage();
            }
            catch (Exception ex)
            {
                // Covers every step above, including the background extraction, the copy and the
                // settings updates.
                SetError(ex, false);
            }
        }

        /// <summary>
        /// Runs its body on the main thread, so the counters are changed by one thread only.
        /// Example: entry A is 100 bytes and entry B is 300, so the total is 400. With 150 bytes of
        /// B done, TotalBytesExtracted is 100 and the value is 250/400 = 0.625, a fraction from 0
        /// to 1.
        /// </summary>
        private void Archive_ExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // On a switch to a new entry, the last byte count seen for the previous entry is
                // added to the finished total.
                if (_currentEntry != e.CurrentEntry)
                {
                    TotalBytesExtracted += _currentExtracted;
                    _currentEntry = e.CurrentEntry;
                }
                // Events reporting zero bytes do not overwrite the count kept for the current
                // entry.
                if (e.BytesTransferred > 0)
                {
                    _currentExtracted = e.BytesTransferred;
                }
                // Math.Min caps the fraction at 1.0.
                double currentOperation = (Math.Min(TotalBytesExtracted + e.BytesTransferred, TotalArchiveSize) / (double)TotalArchiveSize);
                PercentComplete = currentOperation;
            });
        }

        /// <summary>
        /// Zip errors are shown the same way as failures caught in DoDownloadAsync.
        /// </summary>
        private void Archive_ZipError(object sender, ZipErrorEventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                SetError(e.Exception, false);
            });
        }


        /// <summary>
        /// Runs on a timer thread, so the slide change is posted to the main thread.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!IsComplete)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    ChangeSlide();
                });
            }
        }

        /// <summary>
        /// The entry being extracted and its last reported byte count, used to detect when one
        /// entry ends and the next begins.
        /// </summary>
        private ZipEntry _currentEntry;
        private long _currentExtracted;

        private void ChangeSlide()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                int nextSlide = SelectedSlide + 1;
                // Wraps back to the first slide after the last one; with three slides, index 2
                // moves to 0.
                if (nextSlide >= Slides.Count)
                {
                    nextSlide = 0;
                }
                SelectedSlide = nextSlide;
            });
        }

        #endregion //Private Methods
    }
}
