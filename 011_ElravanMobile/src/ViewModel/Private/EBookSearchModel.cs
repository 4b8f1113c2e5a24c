/*
 * A base view model drives the e-book screens in one of two modes, table of contents or search
 * form, fixed by the constructor flag. On first initialisation it waits for the book database's
 * replicator to go idle. It then fills either TableOfContents or Groups on the main thread and
 * marks itself activated. Picking a contents entry after activation, or running
 * DisplayResultsCommand, calls DisplayResultsPage. That method either opens the entry directly or
 * turns the entry or the form fields into search options and pushes the results page for the
 * chosen format. TocModel and SearchModel fix the mode, and SearchModel can preselect the group
 * matching a redirected entry after activating.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using DorvaLix.Core;
using DorvaLix.Core.DataAnnotations;
using Elravan.API.Data;
using Elravan.API.EBook;
using Elravan.Document;
using Elravan.Mobile.Properties;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elravan.Mobile.ViewModel.Private
{
	public abstract class EBookSearchModel : DatabaseViewModelBase
	{
		private bool _showCountries;
		private bool _showBusinessTypes;
		private IDirectoryGroup _selectedGroup;
		private string _selectedCountryName;
		private string _selectedBusinessTypeName;
		private ITocEntry _selectedTocEntry;
		private string _companyName;
		private string _cityName;
		private string _stateName;
		private string _county;
		private string _postalCode;
		private string _phone;
		private BookFormats _selectedFormat;

		public ObservableCollection<IDirectoryGroup> Groups { get; } = new ObservableCollection<IDirectoryGroup>();
		public EnumCollection<PostalCodeRadiuses> Radiuses { get; } = new EnumCollection<PostalCodeRadiuses>();

		public ObservableCollection<TocEntryGroup> TableOfContents { get; } = new ObservableCollection<TocEntryGroup>();

		protected EBookSearchModel(bool isTOC = false) : base(Couchbase.Database.Current.EBookCB)
		{
			IsTOC = isTOC;
			// The title names the mode and the current volume, so the two screens are told apart.
			Title = $@"{(isTOC ? "Table of Contents" : "Search RED BOOK App")}, Vol {Couchbase.Database.CurrentVolume}";
			// Ten is the radius used until the user picks another; it is passed with every form
			// search.
			Radiuses.SelectedValue = PostalCodeRadiuses.Ten;
			DisplayResultsCommand = new Command(async () => await DisplayResultsPage());
			ResetCommand = new Command(ResetCommandHandler);
			// The format starts from the stored setting; DisplayResultsPage writes the user's
			// choice back to it.
			SelectedFormat = Settings.BookFormat;
		}

		public bool ShowCountries
		{
			get => _showCountries;
			set
			{
				SetProperty(ref _showCountries, value);
			}
		}

		public bool ShowBusinessTypes
		{
			get => _showBusinessTypes;
			set
			{
				SetProperty(ref _showBusinessTypes, value);
			}
		}

		[Display(Name = "Format")]
		[EnumList(typeof(BookFormats), true, "(select format)", ErrorMessage = "Select format")]
		public BookFormats SelectedFormat
		{
			get => _selectedFormat;
			set
			{
				SetProperty(ref _selectedFormat, value);
			}
		}

		public bool IsTOC { get; }

		public IDirectoryGroup SelectedGroup
		{
			get => _selectedGroup;
			set
			{
				SetProperty(ref _selectedGroup, value);
#pragma warning disable 4014
				// The visibility update is posted to the main thread and not awaited, so the
				// setter returns before the flags change.
				MainThread.BeginInvokeOnMainThread(() =>
#pragma warning restore 4014
				{
					var isCountries = false;
					var isBusinessTypes = false;
					switch (_selectedGroup?.GroupCode)
					{
						case DirectoryGroupCodes.IntlCountryCities:
						case DirectoryGroupCodes.Country:
							isCountries = true;
							break;
						case DirectoryGroupCodes.Business:
							isBusinessTypes = true;
							break;
					}
					// The country text is cleared only when country visibility flips, so moving
					// between IntlCountryCities and Country keeps what was typed.
					if (ShowCountries != isCountries)
					{
						CountryName = null;
						ShowCountries = isCountries;
					}
					ShowBusinessTypes = isBusinessTypes;
				});
			}
		}

		[Display(Name = "Country", Prompt = "(name of the country - at least 3 letters)")]
		public string CountryName
		{
			get => _selectedCountryName;
			set => SetProperty(ref _selectedCountryName, value);
		}

		[Display(Name = "Business Type", Prompt = "(business type name - at least 2 letters - optional)")]
		public string BusinessTypeName
		{
			get => _selectedBusinessTypeName;
			set => SetProperty(ref _selectedBusinessTypeName, value);
		}

		[Display(Name = "Firm", Prompt = "(name of the firm you're looking for - optional)")]
		public string CompanyName
		{
			get => _companyName;
			set => SetProperty(ref _companyName, value);
		}

		[Display(Name = "City", Prompt = "(city name - optional)")]
		public string CityName
		{
			get => _cityName;
			set => SetProperty(ref _cityName, value);
		}

		[Display(Name = "State", Prompt = "(state abbreviation or name - optional)")]
		public string StateName
		{
			get => _stateName;
			set => SetProperty(ref _stateName, value);
		}

		[Display(Name = "County", Prompt = "(county name - optional)")]
		public string County
		{
			get => _county;
			set => SetProperty(ref _county, value);
		}

		[Display(Name = "Zip Code", Prompt = "(zip / postal code - optional)")]
		public string PostalCode
		{
			get => _postalCode;
			set => SetProperty(ref _postalCode, value);
		}

		[Display(Name = "Phone", Prompt = "(phone – 3 digits searches area code only)")]
		public string Phone
		{
			get => _phone;
			set => SetProperty(ref _phone, value);
		}

		public string SearchButtonText => $"Search Volume {Couchbase.Database.CurrentVolume[0]}";

		public Command ResetCommand { get; }

		private void ResetCommandHandler()
		{
			MainThread.BeginInvokeOnMainThread(() =>
			{
				// Setting the first group through the property reruns the visibility logic; the
				// contents entry is cleared with the fields.
				SelectedGroup = Groups[0];
				BusinessTypeName = CountryName = CompanyName = CityName = StateName = County = PostalCode = Phone = null;
				SelectedTocEntry = null;
			});
		}

		public ITocEntry SelectedTocEntry
		{
			get => _selectedTocEntry;
			set
			{
				SetProperty(ref _selectedTocEntry, value);
				// Navigation fires only for a non-null entry once activated, so the null written
				// back by DisplayResultsPage after navigating does not trigger it again.
				if (IsActivated && value != null)
				{
					Device.BeginInvokeOnMainThread(async () => await DisplayResultsPage());
				}
			}
		}

		private async Task<DocumentSearchOptions> GetSearchOptionsAsync()
		{
			var options = new Couchbase.EBook.SearchOptions(Settings.UserId)
			{
				IsTOC = IsTOC
			};
			if (IsTOC)
			{
				// With no entry, or an entry type not listed here, the options carry only the
				// user, the mode and their defaults.
				switch (SelectedTocEntry?.EntryType)
				{
					case TocEntryTypes.Group:
						options.GroupGuid = SelectedTocEntry.RowId;
						// The group code comes from the stored group for that id; a group not
						// found gives code 0.
						options.GroupCode = (await Couchbase.Database.Current.EBook.GetGroupAsync(options.GroupGuid).ConfigureAwait(false))?.GroupCode ?? 0;
						break;
					case TocEntryTypes.Country:
						options.GroupCode = DirectoryGroupCodes.IntlCountryCities;
						options.CountryGuid = SelectedTocEntry.RowId;
						break;
					case TocEntryTypes.State:
						options.GroupCode = DirectoryGroupCodes.Counties;
						var state = await Couchbase.Database.Current.EBook.GetStateAsync(SelectedTocEntry.RowId).ConfigureAwait(false);
						// A state whose country is the configured default country searches
						// Counties; a state of any other country searches IntlCountryCities.
						options.GroupCode = Couchbase.Database.Current.EBookCB.Config.DefaultCountryGuid == state?.CountryGuid ? DirectoryGroupCodes.Counties : DirectoryGroupCodes.IntlCountryCities;
						options.StateGuid = SelectedTocEntry.RowId;
						break;
					case TocEntryTypes.HandSet:
						options.HandSetGuid = SelectedTocEntry.RowId;
						options.HandSetName = SelectedTocEntry.DisplayName;
						break;
				}
			}
			else
			{
				// Only trailing whitespace is trimmed; empty fields stay null.
				options.BusinessTypeName = BusinessTypeName?.TrimEnd();
				options.CountryName = CountryName?.TrimEnd();
				options.CardName = CompanyName?.TrimEnd();
				options.CityName = CityName?.TrimEnd();
				options.StateName = StateName?.TrimEnd();
				options.County = County?.TrimEnd();
				options.Phone = Phone?.TrimEnd();
				options.PostalCode = PostalCode?.TrimEnd();
				options.PostalCodeRadius = Radiuses.SelectedValue;
				// Without a selected group the options keep their default group code.
				if (SelectedGroup != null)
				{
					options.GroupCode = SelectedGroup.GroupCode;
				}
			}
			return options;
		}

		private async Task DisplayResultsPage()
		{
			// Hand-sets and law pages open as PDF and front-of-book pages open as a page; every other entry, and a
			// plain search with no entry, builds search options.
			switch (SelectedTocEntry?.EntryType)
			{
				case TocEntryTypes.HandSet:
				case TocEntryTypes.Law:
					await FrameModel.Current.Navigation.PushAsync(new View.Private.EBookResultsPdf(SelectedTocEntry));
					SelectedTocEntry = null;
					break;
				case TocEntryTypes.FrontOfBook:
					await FrameModel.Current.Navigation.PushAsync(new View.Private.EBook(SelectedTocEntry));
					SelectedTocEntry = null;
					break;
				default:
					// Options are built before the entry is cleared, because GetSearchOptionsAsync
					// reads SelectedTocEntry.
					var options = await GetSearchOptionsAsync();
					SelectedTocEntry = null;
					Settings.BookFormat = SelectedFormat;
					// Only List sets the format on the options and opens the list page; every
					// other format opens EBookResults.
					if (SelectedFormat == BookFormats.List)
					{
						options.Format = BookFormats.List;
						await FrameModel.Current.Navigation.PushAsync(new View.Private.EBookResultsList(options));
					}
					else
					{
						await FrameModel.Current.Navigation.PushAsync(new View.Private.EBookResults(options));
					}
					break;
			}
		}

		public Command DisplayResultsCommand { get; }

		public override async Task Activated(object sender = null)
		{
			// The busy message is shown only while not yet activated; later activations do nothing
			// here.
			if (!IsActivated)
			{
#pragma warning disable 4014
				MainThread.BeginInvokeOnMainThread(() =>
#pragma warning restore 4014
				{
					BusyMessage = Resources.EBook_Activated;
					IsBusy = true;
				});
				await base.Activated(sender);
			}
		}

		protected override async Task DoInitNowThatDatabaseIsOpen()
		{
			// Once the lists are loaded, a repeat initialisation returns at once and keeps them.
			if (IsActivated)
			{
				return;
			}
			// The volume's documents come by sync: its first pull is awaited before they are read.
			while (Couchbase.Database.Current.EBookCB.IsReplicatorBusy)
			{
				// Polls every 100 ms until the replicator is idle; reading the volume before that
				// could miss documents still arriving.
				await Task.Delay(100);
			}
			await MainThread.InvokeOnMainThreadAsync(async () =>
			{
				try
				{
					if (IsTOC)
					{
						TableOfContents.Clear();
						var toc = await Couchbase.Database.Current.EBook.GetGroupedTocAsync();
						foreach (var group in toc)
						{
							// Only a blank-named first group is renamed "Reference"; later groups
							// with blank names keep them.
							if (TableOfContents.Count == 0 && string.IsNullOrWhiteSpace(group.Name))
							{
								group.Name = "Reference";
							}
							TableOfContents.Add(group);
						}
					}
					else
					{
						Groups.Clear();
						foreach (var group in Couchbase.Database.Current.EBook.SearchableGroups)
						{
							Groups.Add(group);
						}
						// An existing selection survives a reload; otherwise the first group is
						// chosen, which also sets the field visibility.
						if (_selectedGroup == null && Groups.Count > 0)
						{
							SelectedGroup = Groups[0];
						}
					}
					IsBusy = false;
					IsActivated = true;
				}
				catch (Exception ex)
				{
					// After an error the busy indicator is cleared and IsActivated stays false.
					IsBusy = false;
					SetError(ex);
				}
			});
			// The base step runs after the main-thread work, whether loading succeeded or failed.
			await base.DoInitNowThatDatabaseIsOpen();
		}
	}

	public class TocModel : EBookSearchModel
	{
		/// <summary>
		/// True selects contents mode: TableOfContents is filled and entries map to search options.
		/// </summary>
		public TocModel() : base(true)
		{
		}
	}

	public class SearchModel : EBookSearchModel
	{
		public SearchModel(ITocEntry entryFromRedirect = null) : base()
		{
			// The entry is only stored here; Activated applies it once the groups are loaded.
			EntryFromRedirect = entryFromRedirect;
		}

		private ITocEntry EntryFromRedirect { get; }

		public override async Task Activated(object sender = null)
		{
			await base.Activated(sender);
			if (EntryFromRedirect != null)
			{
				// The group is matched by RowId; with no match SelectedGroup becomes null, whose
				// null group code hides both the country and business-type fields.
				SelectedGroup = Groups.FirstOrDefault(g => g.RowId == EntryFromRedirect.RowId);
			}
		}
	}
}
