/*
 * Cover advert carousel model: Activated reads the advert list from an embedded JSON resource,
 * attaches each advert's image from embedded resources, and selects the advert after the one shown
 * last time. SelectedIndex persists each selection to settings, so the next activation rotates
 * onward. Tapping an advert opens its URL in the browser.
 */
using DorvaLix.Core.ViewModels;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System.IO;
using System.Collections.Generic;
using System;

namespace Elravan.Mobile.ViewModel.Private
{
    public class RotatingAdsModel : ViewModelBase
    {
        public ObservableCollection<RotatingAd> Items { get; } = new ObservableCollection<RotatingAd>();
        private int _selectedIndex;

        public RotatingAdsModel()
        {
            ItemTappedCommand = new Command<RotatingAd>(async (RotatingAd ad) =>
            {
                await ItemTapped(ad);
            });
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                SetProperty(ref _selectedIndex, value);
                // Every assignment is stored, including the one Activated makes.
                Settings.RotatingAdIndex = value;
            }
        }

        public override async Task Activated(object sender = null)
        {
            // Items is filled on the main thread; when called from another thread, the returned
            // Task can complete before Items is filled.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    Assembly assembly = GetType().GetTypeInfo().Assembly;
                    // A missing resource makes GetManifestResourceStream return null and the
                    // StreamReader constructor throw, which the catch reports through SetError.
                    using (Stream stream = assembly.GetManifestResourceStream("Elravan.Mobile.Assets.EBook.CoverAds.Settings.json"))
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        List<RotatingAd> ads = JsonConvert.DeserializeObject<List<RotatingAd>>(reader.ReadToEnd());
                        // Cleared first, so activating again does not add the adverts twice.
                        Items.Clear();
                        foreach (RotatingAd ad in ads)
                        {
                            ad.Image = ImageSource.FromResource("Elravan.Mobile.Assets.EBook.CoverAds." + ad.Png);
                            Items.Add(ad);
                        }
                    }

                    // Advances with wrap-around: with 3 adverts, a stored index of 2 becomes 3 and
                    // wraps to 0, and 0 becomes 1.
                    int index = Settings.RotatingAdIndex + 1;
                    if (index >= Items.Count)
                    {
                        index = 0;
                    }
                    SelectedIndex = index;
                }
                catch (Exception e)
                {
                    SetError(e);
                }
            });
            await Task.FromResult(0);
        }

        public Command<RotatingAd> ItemTappedCommand { get; }

        private async Task ItemTapped(RotatingAd ad)
        {
            try
            {
                // Blank URLs do nothing; an invalid one throws from the Uri constructor and is
                // reported via SetError.
                if (!string.IsNullOrWhiteSpace(ad.Url))
                {
                    await Browser.OpenAsync(new Uri(ad.Url));
                }
            }
            catch (Exception e)
            {
                SetError(e);
            }
        }
    }

    public class RotatingAd
    {
        public string Png { get; set; }
        public string Url { get; set; }

        /// <summary>
        /// Excluded from JSON; Activated fills it from the Png file name.
        /// </summary>
        [JsonIgnore]
        public ImageSource Image { get; set; }
    }
}
