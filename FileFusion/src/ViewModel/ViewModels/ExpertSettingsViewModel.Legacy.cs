/*
 * Edits the expert scan configuration. Init loads the saved values through ExpertConfigHelper into
 * bindable properties. GoBack writes a new ExpertConfiguration and sends the mediator a
 * FusionConfiguration built from the scan location and sources given to the constructor. File
 * types come from three template filters (image, document, media), whose IsSelected changes add or
 * remove their extensions in FilterCollection, and from customList, which holds typed-in
 * extensions; FilterList holds the filters that get saved. Cloud folders found on the machine
 * appear as CloudProviderItems, whose IsBlacklisted flag is mirrored into Blacklist.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using AbCloud;
using AbCloud.Models.Enums;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbDefault;
using CloudProviderHelper.Helper;
using FileFusion.Model.Mediator;
using FileFusion.View.Views;
using FileFusion.ViewModel.Converter;
using FileFusion.Helper;
using FusionGlobal.Enums;
using FusionGlobal.Filter;
using FusionGlobal.Helper;
using FusionGlobal.Models;
using Ookii.Dialogs.Wpf;

namespace FileFusion.ViewModel.ViewModels {
	public class ExpertSettingsViewModel : BaseViewModel {
		private PathHelper cloudPathHelper;
		private IMediator mediator;
		private FusionConfiguration config;
		/// <summary>
		/// Loaded in LoadExpertSettings and replaced by a new object in SaveExpertSettings, which
		/// GoBack then passes into the FusionConfiguration.
		/// </summary>
		private ExpertConfiguration userConfig;

		/// <summary>
		/// The custom extensions, kept in step with FilterCollection by AddItem and RemoveItem; on
		/// save they become CustomFilter.FileExtensions.
		/// </summary>
		private List<string> customList;

		/// <summary>
		/// Read from the loaded configuration and written back unchanged; nothing else in this
		/// class changes it.
		/// </summary>
		private bool onlyMediaFilesAllowed;
		private List<string> MediaRestrictions;
		private List<string> _comparisonAlgorithms;
		private string _selectedComparisonAlgorithm;
		private ExpertSettings _expertSettingsView;
		private ScanLocation _scanLocation;
		private string _selectedMinSize;
		private List<string> _minSizeList;
		private List<FileFilter> _filterList;
		private ObservableCollection<string> _blacklist;
		/// <summary>
		/// The extensions the view lists: those of the selected templates plus the custom ones.
		/// Contains checks before each add keep it free of repeats.
		/// </summary>
		private ObservableCollection<string> _filterCollection;
		private Dispatcher dispatcher;

		private string[] _sources;

		private string _externBackupPath;
		private string _safeScanRecommended;
		private string _addText;
		private string _filetypeFilterWarning;
		private bool _safeScan;
		private bool _includeHiddenFiles;
		private bool _externBackup;
		private bool _searchExpanded;
		private bool _blacklistExpanded;
		private bool _filetypeExpanded;
		private FileFilter _documentFilter;
		private FileFilter _customFilter;
		private FileFilter _imageFilter;
		private FileFilter _mediaFilter;
		private Visibility _cobiVisibility;
		private AbCloudManager cloudManager;

		public ExpertSettings ExpertSettingsView {
			get => _expertSettingsView;
			set => SetProperty(ref _expertSettingsView, value);
		}

		public string FiletypeFilterWarning {
			get => _filetypeFilterWarning;
			set => SetProperty(ref _filetypeFilterWarning, value);
		}

		public string SafeScanRecommended {
			get => _safeScanRecommended;
			set => SetProperty(ref _safeScanRecommended, value);
		}

		public Visibility CobiVisibility {
			get => _cobiVisibility;
			set => SetProperty(ref _cobiVisibility, value);
		}

		public string ExternBackupPath {
			get => _externBackupPath;
			set => SetProperty(ref _externBackupPath, value);
		}

		public bool ExternBackup {
			get => _externBackup;
			set => SetProperty(ref _externBackup, value);
		}

		public string SelectedComparisonAlgorithm {
			get => _selectedComparisonAlgorithm;
			set => SetProperty(ref _selectedComparisonAlgorithm, value);
		}

		public ObservableCollection<CloudProviderItem> CloudProviderItems { get; set; }

		public List<string> MinSizeList {
			get => _minSizeList;
			set => SetProperty(ref _minSizeList, value);
		}

		public string SelectedMinSize {
			get => _selectedMinSize;
			set => SetProperty(ref _selectedMinSize, value);
		}

		public bool IncludeHiddenFiles {
			get => _includeHiddenFiles;
			set => SetProperty(ref _includeHiddenFiles, value);
		}

		public string[] Sources {
			get => _sources;
			set => SetProperty(ref _sources, value);
		}

		public ScanLocation ScanLocation {
			get => _scanLocation;
			set => SetProperty(ref _scanLocation, value);
		}

		public List<string> ComparisonAlgorithms {
			get => _comparisonAlgorithms;
			set => SetProperty(ref _comparisonAlgorithms, value);
		}

		public ObservableCollection<string> Blacklist {
			get => _blacklist;
			set => SetProperty(ref _blacklist, value);
		}

		public bool SafeScan {
			get => _safeScan;
			set => SetProperty(ref _safeScan, value);
		}

		public FileFilter DocumentFilter {
			get => _documentFilter;
			set => SetProperty(ref _documentFilter, value);
		}

		public FileFilter CustomFilter {
			get => _customFilter;
			set => SetProperty(ref _customFilter, value);
		}

		public FileFilter ImageFilter {
			get => _imageFilter;
			set => SetProperty(ref _imageFilter, value);
		}

		public FileFilter MediaFilter {
			get => _mediaFilter;
			set => SetProperty(ref _mediaFilter, value);
		}

		public ObservableCollection<string> FilterCollection {
			get => _filterCollection;
			set => SetProperty(ref _filterCollection, value);
		}

		public List<FileFilter> FilterList {
			get => _filterList;
			set => SetProperty(ref _filterList, value);
		}

		public bool SearchExpanded {
			get => _searchExpanded;
			set => SetProperty(ref _searchExpanded, value);
		}

		public bool BlacklistExpanded {
			get => _blacklistExpanded;
			set => SetProperty(ref _blacklistExpanded, value);
		}

		public bool FileTypeExpanded {
			get => _filetypeExpanded;
			set => SetProperty(ref _filetypeExpanded, value);
		}

		public string AddText {
			get => _addText;
			set => SetProperty(ref _addText, value);
		}

		public ICommand GoBackCommand { get; set; }

		public ICommand RemoveBlacklistItemCommand { get; set; }

		public ICommand AddBlacklistItemCommand { get; set; }

		public ICommand RemoveFilterItemCommand { get; set; }

		public ICommand AddFilterItemCommand { get; set; }

		public ICommand ClearFilterListCommand { get; set; }

		/// <summary>
		/// ScanLocation and Sources are kept only to build the configuration GoBack sends. The
		/// CollectionChanged handler is attached before Init so that provider items added during
		/// Init get their PropertyChanged hook.
		/// </summary>
		public ExpertSettingsViewModel(FusionConfiguration config) {
			ScanLocation = config.ScanLocation;
			Sources = config.Sources;
			CloudProviderItems = new ObservableCollection<CloudProviderItem>();
			CloudProviderItems.CollectionChanged += ProviderItemChange;
			Init();
		}

		private void ProviderItemChange(object sender, NotifyCollectionChangedEventArgs e) {
			if (e.NewItems.Count > 0) {
				// Each new provider item's PropertyChanged is wired to BlacklistChange, so ticking
				// or unticking a cloud folder edits Blacklist.
				foreach (var newProvider in e.NewItems) {
					((CloudProviderItem)newProvider).PropertyChanged += BlacklistChange;
				}
			}
		}

		private void BlacklistChange(object sender, PropertyChangedEventArgs e) {
			// Example: ticking a provider folder adds its path once; unticking removes it, even if
			// the same path was also added by hand.
			if (e.PropertyName.Equals("IsBlacklisted", StringComparison.OrdinalIgnoreCase)) {
				var path = ((CloudProviderItem)sender).Path;
				if (((CloudProviderItem)sender).IsBlacklisted) {
					if (!Blacklist.Contains(path)) {
						Blacklist.Add(path);
					}
				} else {
					if (Blacklist.Contains(path)) {
						Blacklist.Remove(path);
					}
				}
			}
		}

		private void Init() {
			// The dispatcher of the thread running Init; LoadExpertSettings queues its Blacklist
			// updates on it, so they run after Init returns.
			dispatcher = Dispatcher.CurrentDispatcher;
			mediator = Mediator.Instance;
			cloudManager = new AbCloudManager(AbstractApplication.Log);
			FiletypeFilterWarning = "";
			cloudPathHelper = new PathHelper();
			GoBackCommand = new RelayCommand(GoBack);
			RemoveBlacklistItemCommand = new RelayCommand(RemoveBlacklistItem);
			AddBlacklistItemCommand = new RelayCommand(AddFolder);
			RemoveFilterItemCommand = new RelayCommand(RemoveItem);
			AddFilterItemCommand = new RelayCommand(AddItem, IsInputValid);
			ClearFilterListCommand = new RelayCommand(Clearlist, HasListItems);

			FilterCollection = new ObservableCollection<string>();
			if (FilterList == null) {
				FilterList = new List<FileFilter>();
			}

			customList = new List<string>();

			// The templates come from FilterHelper. Their IsSelected notifications are hooked
			// before the saved selections are applied at the end of Init, so restoring a selection
			// also goes through UpdateFilter.
			ImageFilter = FilterHelper.GetFilter(FilterType.Image);
			DocumentFilter = FilterHelper.GetFilter(FilterType.Document);
			MediaFilter = FilterHelper.GetFilter(FilterType.Media);
			CustomFilter = FilterHelper.GetFilter(FilterType.Custom);
			MediaFilter.PropertyChanged += UpdateFilter;
			DocumentFilter.PropertyChanged += UpdateFilter;
			ImageFilter.PropertyChanged += UpdateFilter;
			List<Dictionary<CloudType, string>> cobiPaths = new List<Dictionary<CloudType, string>>();
			// Each installed provider adds all of its folders as rows; providers not installed add
			// none.
			if (cloudManager.IsInstalled(CloudProvider.Dropbox)) {
				AddCloudProviderItemToBlacklistOption(CloudProvider.Dropbox);
			}

			if (cloudManager.IsInstalled(CloudProvider.Google)) {
				AddCloudProviderItemToBlacklistOption(CloudProvider.Google);
			}

			if (cloudManager.IsInstalled(CloudProvider.OneDrive)) {
				AddCloudProviderItemToBlacklistOption(CloudProvider.OneDrive);
			}

			if (cloudManager.IsInstalled(CloudProvider.Box)) {
				AddCloudProviderItemToBlacklistOption(CloudProvider.Box);
			}

			if (cloudManager.IsInstalled(CloudProvider.MegaSync)) {
				AddCloudProviderItemToBlacklistOption(CloudProvider.MegaSync);
			}

			if (cloudManager.IsInstalled(CloudProvider.pCloud)) {
				AddCloudProviderItemToBlacklistOption(CloudProvider.pCloud);
			}

			// A missing resource key gives null, which string concatenation treats as empty,
			// leaving only the other part of the label.
			SafeScanRecommended = Application.Current.TryFindResource("FileFusion.ExpertSettings.SafeScan") + " " +
			                      Application.Current.TryFindResource("FileFusion.ExpertSettings.Recommended");
			SafeScanRecommended = Application.Current.TryFindResource("FileFusion.ExpertSettings.SafeScan") + " " +
			                      Application.Current.TryFindResource("FileFusion.ExpertSettings.Recommended");
			SafeScanRecommended = Application.Current.TryFindResource("FileFusion.ExpertSettings.SafeScan") + " " +
			                      Application.Current.TryFindResource("FileFusion.ExpertSettings.Recommended");

			CobiVisibility = Visibility.Visible;
			onlyMediaFilesAllowed = false;
			// Created before LoadExpertSettings because the load queues additions to this
			// collection.
			Blacklist = new ObservableCollection<string>();
			// Only the 4096 entry carries the recommended suffix. LoadExpertSettings formats 4096
			// the same way so it matches this item, and SaveExpertSettings maps any text starting
			// with 4096 back to 4096.
			MinSizeList = new List<string>() {
				"0", "1024", "2048", $"4096 {Application.Current.TryFindResource("FileFusion.ExpertSettings.Recommended")}"
			};
			// ByThird carries the recommended suffix and is recognised by its prefix on save; the
			// other entries are plain enum names that Enum.Parse reads back.
			ComparisonAlgorithms = new List<string>() {
				ComparisonAlgorithm.Bitwise.ToString(),
				ComparisonAlgorithm.ByThird + " " + Application.Current.TryFindResource("FileFusion.ExpertSettings.Recommended"),
				ComparisonAlgorithm.DateTime.ToString(), ComparisonAlgorithm.ByFull.ToString()
			};
			LoadExpertSettings();
			// FilterList now holds the saved filters. Their selection is copied onto the templates
			// and custom extensions go into customList. Every saved filter's extensions then enter
			// FilterCollection; because each is already in FilterList,
			// AddFilterTemplateToCollection only adds extensions here.
			foreach (var item in FilterList) {
				switch (item.FilterType) {
					case FilterType.Document:
						DocumentFilter.IsSelected = item.IsSelected;
						break;
					case FilterType.Image:
						ImageFilter.IsSelected = item.IsSelected;
						break;
					case FilterType.Media:
						MediaFilter.IsSelected = item.IsSelected;
						break;
					case FilterType.Custom:
						customList.AddRange(item.FileExtensions);
						break;
					default:

						break;
				}
				AddFilterTemplateToCollection(item);
			}
		}

		private void AddCloudProviderItemToBlacklistOption(CloudProvider provider) {
			// One row per path the provider reports, keyed by its CloudType; rows start unticked
			// until the load marks saved blacklist paths.
			foreach (var item in cloudManager.GetPaths(provider)) {
				var itm = new CloudProviderItem() {
					Provider = provider,
					Type = item.Key,
					Path = item.Value,
					IsBlacklisted = false
				};
				CloudProviderItems?.Add(itm);
			}
		}

		private bool HasListItems(object obj) {
			// Keeps the clear command disabled while the list is empty.
			if (FilterCollection.Count > 0) {
				return true;
			}

			return false;
		}

		private bool IsInputValid(object obj) {
			// The command parameter is the typed text; Add stays disabled for blank text or an
			// extension already listed.
			if (!string.IsNullOrWhiteSpace((string)obj) &&
			    !FilterCollection.Contains((string)obj)) {
				return true;
			}

			return false;
		}

		private void Clearlist(object obj) {
			// Both lists are emptied before the templates are deselected. Deselecting also drops
			// the templates from FilterList, so the cleared state is what gets saved.
			FilterCollection.Clear();
			customList.Clear();
			ImageFilter.IsSelected = false;
			DocumentFilter.IsSelected = false;
			MediaFilter.IsSelected = false;
		}

		private void UpdateFilter(object sender, PropertyChangedEventArgs e) {
			if (e.PropertyName == "IsSelected") {
				ManageTemplateConnection((FileFilter)sender);
			}
		}

		private void AddItem(object obj) {
			if (string.IsNullOrWhiteSpace((string)obj)) {
				return;
			}

			// Spaces are removed, then the text is split on commas if it has any, otherwise on
			// semicolons. Example: "jpg, png;gif" becomes "jpg,png;gif" and splits into "jpg" and
			// "png;gif".
			string value = ((string)obj).Replace(" ", "");
			string[] items = null;

			if (value.Contains(",")) {
				items = value.Split(",".ToCharArray());
			} else if (value.Contains(";")) {
				items = value.Split(";".ToCharArray());
			}

			if (items != null) {
				foreach (var itm in items) {
					if (!FilterCollection.Contains(itm) && IsRestrictedItem(value)) {
						FilterCollection.Add(itm);
						customList.Add(itm);
					}
				}
			} else {
				if (!FilterCollection.Contains(value) && IsRestrictedItem(value)) {
					FilterCollection.Add(value);
					customList.Add(value);
				}
			}

			// Clears the bound text box after adding.
			AddText = "";
		}

		private bool IsRestrictedItem(string item) {
			return true;
		}

		private void RemoveItem(object obj) {
			// An extension not in customList comes from a selected template. The template is
			// deselected, which clears its extensions through UpdateFilter, and the loop then adds
			// them back as custom entries. Example: removing png from an image template of jpg,
			// png and gif leaves jpg and gif as custom extensions.
			if (!customList.Contains((string)obj)) {
				if (ImageFilter.FileExtensions.Contains((string)obj)) {
					ImageFilter.IsSelected = false;
					foreach (var ext in ImageFilter.FileExtensions) {
						if (!customList.Contains(ext)) {
							customList.Add(ext);
							FilterCollection.Add(ext);
						}
					}
				} else if (DocumentFilter.FileExtensions.Contains((string)obj)) {
					DocumentFilter.IsSelected = false;
					foreach (var ext in DocumentFilter.FileExtensions) {
						if (!customList.Contains(ext)) {
							customList.Add(ext);
							FilterCollection.Add(ext);
						}
					}
				} else if (MediaFilter.FileExtensions.Contains((string)obj)) {
					MediaFilter.IsSelected = false;
					foreach (var ext in MediaFilter.FileExtensions) {
						if (!customList.Contains(ext)) {
							customList.Add(ext);
							FilterCollection.Add(ext);
						}
					}
				}
			}

			// Runs in both cases and drops the clicked extension from both lists.
			if (FilterCollection.Contains((string)obj)) {
				FilterCollection.Remove((string)obj);
			}

			if (customList.Contains((string)obj)) {
				customList.Remove((string)obj);
			}
		}

		private void ManageTemplateConnection(FileFilter filter) {
			// On select, the template's extensions are first taken out of the custom list, so no
			// extension stays both custom and template. On deselect, the template leaves
			// FilterList and its extensions leave both lists.
			if (filter.IsSelected) {
				RemoveFilterTemplateFromCustomFilter(filter);
				AddFilterTemplateToCollection(filter);
			} else {
				RemoveFilterTemplateFromCollection(filter);
				RemoveFilterTemplateFromCustomFilter(filter);
			}
		}

		private void AddFilterTemplateToCollection(FileFilter filter) {
			if (filter != null && filter.FileExtensions != null) {
				// FilterList holds at most one filter per FilterType; a template not yet present
				// is added and marked selected.
				var contained = FilterList.Find(x => (x.FilterType == filter.FilterType));
				if (contained == null) {
					contained = filter;
					contained.IsSelected = true;
					FilterList.Add(contained);
				}

				foreach (var ext in filter.FileExtensions) {
					if (!FilterCollection.Contains(ext)) {
						FilterCollection.Add(ext);
					}
				}
			}
		}

		private void RemoveFilterTemplateFromCollection(FileFilter filter) {
			if (filter != null && filter.FileExtensions != null) {
				// When no filter of this type is listed, contained is null, Contains returns
				// false, and only the extensions are removed.
				var contained = FilterList.Find(x => (x.FilterType == filter.FilterType));
				if (FilterList.Contains(contained)) {
					contained.IsSelected = false;
					FilterList.Remove(contained);
				}

				foreach (var ext in filter.FileExtensions) {
					if (FilterCollection.Contains(ext)) {
						FilterCollection.Remove(ext);
					}
				}
			}
		}

		private void RemoveFilterTemplateFromCustomFilter(FileFilter filter) {
			if (filter != null && filter.FileExtensions != null) {
				foreach (var ext in filter.FileExtensions) {
					if (customList.Contains(ext)) {
						customList.Remove(ext);
					}

					if (FilterCollection.Contains(ext)) {
						FilterCollection.Remove(ext);
					}
				}
			}
		}

		private void RemoveBlacklistItem(object obj) {
			Blacklist.Remove((string)obj);
		}

		private void GoBack(object obj) {
			// Saving comes first so the configuration sent carries the new values. A parse or save
			// error is logged, and the mediator still switches back to the previous view.
			try {
				SaveExpertSettings();
				config = new FusionConfiguration(ScanLocation, Sources, userConfig);
			}
			catch (Exception e) {
				AbstractApplication.Log.Error("Could not save expert configuration! - " + e.Message);
			}

			mediator.NotifyColleagues(MediatorToken.ChangeToLastView, config);
		}

		private void AddFolder(object obj) {
			VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog();
			if (dialog.ShowDialog() == true) {
				string path = dialog.SelectedPath;
				// A folder already in the list is not added twice, though the log entry is written
				// either way.
				if (!Blacklist.Contains(dialog.SelectedPath)) {
					Blacklist.Add(dialog.SelectedPath);
				}
				AbstractApplication.Log.Info("Add folder to blacklist: " + path);
			}
		}

		private void LoadExpertSettings() {
			userConfig = ExpertConfigHelper.LoadExpertConfiguration(AbstractApplication.AppInformation,
				AbstractApplication.Log);

			if (userConfig.LastOpenedExpanders != null) {
				foreach (var expander in userConfig.LastOpenedExpanders) {
					switch (expander) {
						case ExpertSettingsExpander.Search:
							SearchExpanded = true;
							break;
						case ExpertSettingsExpander.FileType:
							FileTypeExpanded = true;
							break;
						case ExpertSettingsExpander.Blacklist:
							BlacklistExpanded = true;
							break;
						default:
							break;
					}
				}
			}

			IncludeHiddenFiles = userConfig.IncludeHiddenFiles;

			SafeScan = userConfig.SafeScan;

			// 4096 is shown with the recommended suffix so it matches the MinSizeList entry; other
			// sizes are shown as plain numbers.
			if (userConfig.MinSizeThreshold == 4096) {
				SelectedMinSize = string.Format("{0} {1}", userConfig.MinSizeThreshold,
					Application.Current.TryFindResource("FileFusion.ExpertSettings.Recommended"));
			} else {
				SelectedMinSize = userConfig.MinSizeThreshold.ToString();
			}

			if (userConfig.Algorithm == ComparisonAlgorithm.ByThird) {
				SelectedComparisonAlgorithm = ComparisonAlgorithm.ByThird + " " +
				                              Application.Current.TryFindResource(
					                              "FileFusion.ExpertSettings.Recommended");
			} else {
				SelectedComparisonAlgorithm = userConfig.Algorithm.ToString();
			}

			onlyMediaFilesAllowed = userConfig.OnlyMediaFiles;

			// A configuration without filters starts with an empty list; otherwise FilterList is
			// the loaded list itself, not a copy.
			if (userConfig.Filters == null) {
				FilterList = new List<FileFilter>();
			} else {
				FilterList = userConfig.Filters;
			}

			// Each saved path is queued into Blacklist, and provider rows with the same path are
			// queued to be ticked; the comparison is case-sensitive. The Add runs before the tick,
			// so BlacklistChange finds the path already present and does not add it again.
			foreach (string path in userConfig.Blacklist) {
				dispatcher.BeginInvoke(new Action(() => Blacklist.Add(path)));
				foreach (var item in CloudProviderItems) {
					if (path.Equals(item.Path)) {
						dispatcher.BeginInvoke(new Action(() => {
							item.IsBlacklisted = true;
						}));
					}
				}
			}
		}

		private void SaveExpertSettings() {
			// Text starting with ByThird, suffix or not, maps to ByThird; any other entry is
			// parsed as a plain enum name, which throws into GoBack's catch if it does not match.
			ComparisonAlgorithm algorithm = ComparisonAlgorithm.ByThird;
			if (!SelectedComparisonAlgorithm.StartsWith($"{ComparisonAlgorithm.ByThird}"))
				algorithm = (ComparisonAlgorithm)Enum.Parse(typeof(ComparisonAlgorithm), SelectedComparisonAlgorithm);

			int minSize = 4096;
			if (!SelectedMinSize.StartsWith("4096")) {
				minSize = int.Parse(SelectedMinSize);
			}

			// The custom extensions always replace CustomFilter's list. Any older custom entry
			// leaves FilterList, and CustomFilter goes back only when it has at least one
			// extension.
			if (customList != null && customList.Count >= 0) {
				CustomFilter.FileExtensions = customList.ToArray();
				CustomFilter.IsSelected = true;
				var contained = FilterList.Find(x => (x.FilterType == FilterType.Custom));
				if (contained != null) {
					FilterList.Remove(contained);
				}

				if (CustomFilter.FileExtensions.Count() > 0) {
					FilterList.Add(CustomFilter);
				} else {
					AbstractApplication.Log.Info("No Custom-Entry is set in CustomFilter!");
				}
			}

			List<ExpertSettingsExpander> expanderList = new List<ExpertSettingsExpander>();
			if (BlacklistExpanded) {
				expanderList.Add(ExpertSettingsExpander.Blacklist);
			}

			if (SearchExpanded) {
				expanderList.Add(ExpertSettingsExpander.Search);
			}

			if (FileTypeExpanded) {
				expanderList.Add(ExpertSettingsExpander.FileType);
			}


			// The Blacklist is copied into a new list, while Filters refers to FilterList itself.
			userConfig = new ExpertConfiguration() {
				IncludeHiddenFiles = IncludeHiddenFiles,
				SafeScan = SafeScan,
				Algorithm = algorithm,
				MinSizeThreshold = minSize,
				OnlyMediaFiles = onlyMediaFilesAllowed,
				Blacklist = new List<string>(Blacklist),
				Filters = FilterList,
				LastOpenedExpanders = expanderList
			};

			// Errors from writing the file propagate to GoBack, which logs them.
			ExpertConfigHelper.SaveExpertConfiguration(userConfig, AbstractApplication.AppInformation,
				AbstractApplication.Log);
		}
	}
}
