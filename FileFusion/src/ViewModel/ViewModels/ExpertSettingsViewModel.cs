/*
 * Backs the expert settings view by loading the saved expert configuration into bindable
 * properties and writing the whole configuration back through the configuration service whenever a
 * setting changes after loading. The constructor's order matters: it builds the filters and the
 * size and algorithm lists, then calls LoadExpertSettings, then copies the loaded filter list onto
 * the four FileFilter instances and into FilterCollection, and only then detects cloud providers
 * and creates the commands. FilterList holds the filter templates that are saved, while
 * FilterCollection is the flat list of extension names shown to the user. The filter and blacklist
 * commands keep both lists, Blacklist and CloudProviderItems in step and end with
 * SaveExpertSettings, which builds a fresh ExpertConfiguration from the current state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using AbCloud;
using AbCloud.Models.Enums;
using AbCommons.Commands;
using AbCommons.ViewModels;
using AbLanguage;
using AbLanguage.Interface;
using AbLanguage.Model;
using AbLog.Commons.Interfaces;
using Easy.MessageHub;
using FileFusion.Interfaces;
using FileFusion.Model.Enum;
using FileFusion.Model.Messages;
using FileFusion.View.Controls.Settings;
using FusionGlobal;
using FusionGlobal.Enums;
using FusionGlobal.Filter;
using FusionGlobal.Helper;
using FusionGlobal.Models;
using FusionMonitoring.Services;
using Ookii.Dialogs.Wpf;
using AbstractApplication = AbDefault.AbstractApplication;

namespace FileFusion.ViewModel.ViewModels;

public class ExpertSettingsViewModel : BaseViewModel
{
    private readonly IAbLog                _log;
    private readonly IMessageHub           _messageHub;
    private readonly ILanguage                  _language;
    private readonly IConfigurationService      _configurationService;
    private readonly AbCloudManager _cloudManager;
    private readonly Dispatcher     _dispatcher;
    /// <summary>
    /// Blacklisted folder paths shown in the view. They are kept in step with the IsBlacklisted
    /// flags of CloudProviderItems and copied into the saved configuration.
    /// </summary>
    private readonly ObservableCollection<string> _blacklist;
    private readonly MonitoringBlacklistManagerService _monitoringBlacklistManagerService;

    /// <summary>
    /// The last loaded or saved configuration, which SaveExpertSettings replaces with a new object
    /// on every save. AddCloudProviderItemToBlacklistOptionIfInstalled reads its Blacklist and
    /// UpdateMonitoringBlacklistHashes reads its Algorithm.
    /// </summary>
    private ExpertConfiguration   _userConfig;
    /// <summary>
    /// Set from IsLanvenex in the constructor, then overwritten by LoadExpertSettings from the
    /// stored OnlyMediaFiles value. It is written back unchanged on each save.
    /// </summary>
    private bool                _onlyMediaFilesAllowed;
    private List<string>?       _mediaRestrictions;
    /// <summary>
    /// Stays false until the end of LoadExpertSettings. The setters that persist changes save only
    /// when it is true, so the assignments made while loading do not write the configuration back.
    /// </summary>
    private bool                _isLoaded;
    private bool                _isAutoScanActive;
    private ObservableCollection<string>   _comparisonAlgorithms;
    private string                         _selectedComparisonAlgorithm;
    private ExpertSettings                 _expertSettingsView;
    private ScanLocation                   _scanLocation;
    private string                         _selectedMinSize;
    private ObservableCollection<string>   _minSizeList;
    private List<FileFilter>               _filterList;
    private ObservableCollection<string> _filterCollection;
    private string[]                       _sources;
    private string                         _externBackupPath;

    private string _safeScanRecommended;
    private string _addCustomFilterText;

    private bool _safeScan;
    private bool _includeHiddenFiles;
    private bool _externBackup;
    private bool _blacklistExpanded = true;
    private bool _searchExpanded;
    private bool _fileTypeExpanded;

    private FileFilter _documentFilter;
    private FileFilter _customFilter;
    private FileFilter _imageFilter;
    private FileFilter _mediaFilter;

    private int      _selectedIndexFileType;
    private FilterType   _selectedFileType;
    private bool _isFileTypeFiltered;

    public ExpertSettingsViewModel(IAbLog log, IMessageHub messageHub, ILanguage? language, Dispatcher dispatcher, 
    	IConfigurationService configurationService, 
    	MonitoringBlacklistManagerService monitoringBlacklistManagerService, AutoScanViewModel autoScanViewModel)
    {
        _log  				  = log;
        _messageHub              = messageHub;
	    _language                = language;
        _dispatcher           = dispatcher;
        _configurationService   = configurationService;
        _monitoringBlacklistManagerService = monitoringBlacklistManagerService;

        // Only ScanLocation and Sources are read from this wrapper. The configuration used for all
        // other settings is fetched again in LoadExpertSettings.
        var userConfig = configurationService.GetExpertConfiguration();
        var userSettings = new FusionConfiguration(ScanLocation.Both, null, userConfig);

        _language.LanguageChanged += Language_LanguageChanged;
        ScanLocation = userSettings.ScanLocation;
        Sources      = userSettings.Sources;

        CloudProviderItems               =  [];
        // The handler is attached before any provider item is added, so each item added later gets
        // BlacklistChange hooked to its PropertyChanged event.
        CloudProviderItems.CollectionChanged += ProviderItemChange;
        _cloudManager = new AbCloudManager(_log);
        
        FilterCollection  = [];
        FilterList        = [];
        ImageFilter    = FilterHelper.GetFilter(FilterType.Image, _language);
        DocumentFilter = FilterHelper.GetFilter(FilterType.Document, _language);
        MediaFilter    = FilterHelper.GetFilter(FilterType.Media, _language);
        CustomFilter   = FilterHelper.GetFilter(FilterType.Custom, _language);

        // Only the three template filters are hooked to UpdateFilter. Changes to CustomFilter are
        // handled directly by the custom-filter commands.
        MediaFilter.PropertyChanged    += UpdateFilter;
        DocumentFilter.PropertyChanged += UpdateFilter;
        ImageFilter.PropertyChanged    += UpdateFilter;

        SafeScanRecommended = _language?.GetTranslation("FileFusion.ExpertSettings.SafeScan") + ' ' + _language?.GetTranslation("FileFusion.ExpertSettings.Recommended");

        if (IsLanvenex)
        {
            _onlyMediaFilesAllowed = true;
            _mediaRestrictions     = [];
            _mediaRestrictions.AddRange(FilterHelper.Documents);
            _mediaRestrictions.AddRange(FilterHelper.Images);
        }
        else
        {
            _onlyMediaFilesAllowed = false;
        }

        _blacklist    = [];
        // The recommended entry carries a translated suffix. For that reason LoadExpertSettings
        // maps 4096 to this exact text, and SaveExpertSettings recognises it by the "4096" prefix
        // instead of parsing it.
        MinSizeList = [
	        "0", "1024", "2048", "4096 " + _language?.GetTranslation("FileFusion.ExpertSettings.Recommended")
        ];

        // Only the Hash entry has a suffix. SaveExpertSettings detects it with StartsWith and
        // passes every other entry to Enum.Parse, so those entries must stay exact enum names.
        ComparisonAlgorithms = [
	        ComparisonAlgorithm.Mtx.ToString(),
	        ComparisonAlgorithm.Hash + " " + _language?.GetTranslation("FileFusion.ExpertSettings.Recommended"), 
	        ComparisonAlgorithm.Metadata.ToString(),
	        ComparisonAlgorithm.Bit.ToString()
        ];
        // This must run after MinSizeList and ComparisonAlgorithms exist, because it selects
        // entries by their display text. It also replaces FilterList, which the following loop
        // reads.
        LoadExpertSettings();

        // Loops over a copy so that FilterList can change inside the loop. Document, Image and
        // Media copy their selection and extensions onto the existing instances, which keeps their
        // UpdateFilter subscriptions. Custom is replaced by the stored object.
        foreach (var filter in FilterList.ToList())
        {
	        switch (filter.FilterType)
	        {
		        case FilterType.Document:
			        DocumentFilter.IsSelected      = filter.IsSelected;
			        DocumentFilter.FileExtensions  = filter.FileExtensions;
			        break;
		        case FilterType.Image:
			        ImageFilter.IsSelected      = filter.IsSelected;
			        ImageFilter.FileExtensions  = filter.FileExtensions;
			        break;
		        case FilterType.Media:
			        MediaFilter.IsSelected      = filter.IsSelected;
			        MediaFilter.FileExtensions  = filter.FileExtensions;
			        break;
		        case FilterType.Custom:
			        CustomFilter   = filter;
			        break;
	        }

	        // Every stored filter adds its extension names to FilterCollection, whether or not it
	        // is selected, and each name is added only once.
	        AddFilterTemplateToCollection(filter);
        }

        // Provider detection comes after loading because each new item takes its IsBlacklisted
        // value from _userConfig.Blacklist.
        InitCloudProviders();
        InitCommands();

        _messageHub.Subscribe<IsAutoScanRunningChanged>(r =>
        {
	        SetIsAutoScanActive(r.IsAutoScanRunning);
        });
        // A start before this instance existed has already been announced.
        SetIsAutoScanActive(autoScanViewModel.IsAutoScanRunning);
    }

  /// <summary>
  /// Checks the listed providers in a fixed order. That order is also the order of the items in
  /// CloudProviderItems.
  /// </summary>
  private void InitCloudProviders()
    {
        _log?.Info("Populating list of detected cloud providers...");
        
        AddCloudProviderItemToBlacklistOptionIfInstalled(CloudProvider.Dropbox);
        AddCloudProviderItemToBlacklistOptionIfInstalled(CloudProvider.GoogleDrive);
        AddCloudProviderItemToBlacklistOptionIfInstalled(CloudProvider.OneDrive);
        AddCloudProviderItemToBlacklistOptionIfInstalled(CloudProvider.NextCloud);
        AddCloudProviderItemToBlacklistOptionIfInstalled(CloudProvider.MegaSync);
        AddCloudProviderItemToBlacklistOptionIfInstalled(CloudProvider.ElementsCloud);
        AddCloudProviderItemToBlacklistOptionIfInstalled(CloudProvider.iCloud);
    }
    
    private void InitCommands()
    {
	    RemoveBlacklistItemCommand    = new RelayCommand(RemoveBlacklistItem);
	    AddBlacklistItemCommand       = new RelayCommand(AddFolder);
	    RemoveCustomFilterCommand     = new RelayCommand(RemoveCustomFilter);
	    // The second argument is the can-execute check. Adding is blocked for blank text or an
	    // extension already listed, and clearing is blocked while FilterCollection is empty.
	    AddCustomFilterCommand        = new RelayCommand(AddCustomFilter,IsInputValid);
	    ClearFilterListCommand        = new RelayCommand(ClearFilterList,HasListItems);
	    // SelectAll and ClearAll share one check, which receives the FilterType command parameter.
	    SelectAllCommand              = new RelayCommand(SelectAll,CanClearOrSelectAll);
	    ToggleFileExtensionCommand    = new RelayCommand(ToggleFileExtension);
	    ClearAllCommand               = new RelayCommand(ClearAll,CanClearOrSelectAll);
	    OpenAutoScanCommand           = new RelayCommand(OpenAutoScan);
    }
    
    public ExpertSettings ExpertSettingsView
    {
	    get => _expertSettingsView;
	    set => SetProperty(ref _expertSettingsView, value);
    }
    
    public string SafeScanRecommended
    {
	    get => _safeScanRecommended;
	    set => SetProperty(ref _safeScanRecommended, value);
    }
    
    public string ExternBackupPath
    {
	    get => _externBackupPath;
	    set => SetProperty(ref _externBackupPath, value);
    }

    public bool ExternBackup
    {
	    get => _externBackup;
	    set => SetProperty(ref _externBackup, value);
    }
    
    public string SelectedComparisonAlgorithm
    {
	    get => _selectedComparisonAlgorithm;
	    // After loading, a real change is saved first and only then are the monitoring hashes
	    // updated. The update reads the enum value from the _userConfig that the save just
	    // replaced, so swapping these two calls would pass the previous algorithm.
	    set
	    {
		    if (value != _selectedComparisonAlgorithm && _isLoaded)
		    {
			    SetProperty(ref _selectedComparisonAlgorithm, value);
			    SaveExpertSettings();
			    UpdateMonitoringBlacklistHashes();
		    }
		    else
		    {
			    SetProperty(ref _selectedComparisonAlgorithm, value);
		    }
	    }
    }
    
	private void UpdateMonitoringBlacklistHashes()
	{
	    // Passes the parsed enum value, not the display string, which may carry the translated
	    // "recommended" suffix.
	    _monitoringBlacklistManagerService.UpdateHashes(_userConfig.Algorithm);
	}
    
    public ObservableCollection<CloudProviderItem> CloudProviderItems { get; }
    
    public ObservableCollection<string> MinSizeList
    {
	    get => _minSizeList;
	    private set => SetProperty(ref _minSizeList, value);
    }
    
    public string SelectedMinSize
    {
	    get => _selectedMinSize;
	    // Same pattern as the other persisted settings: an equal value, or any value set before
	    // loading completes, only updates the field and raises change notification.
	    set
	    {
		    if (value != _selectedMinSize && _isLoaded)
		    {
			    SetProperty(ref _selectedMinSize, value);
			    SaveExpertSettings();
		    }
		    else
		    {
			    SetProperty(ref _selectedMinSize, value);
		    }
	    }
    }
    
    public bool IncludeHiddenFiles
    {
	    get => _includeHiddenFiles;
	    set
	    {
		    if (value != _includeHiddenFiles && _isLoaded)
		    {
			    SetProperty(ref _includeHiddenFiles, value);
			    SaveExpertSettings();
		    }
		    else
		    {
			    SetProperty(ref _includeHiddenFiles, value);
		    }
	    }
    }
    
    public string[] Sources
    {
	    get => _sources;
	    set => SetProperty(ref _sources, value);
    }
    
    public ScanLocation ScanLocation
    {
	    get => _scanLocation;
	    set => SetProperty(ref _scanLocation, value);
    }

    public ObservableCollection<string> ComparisonAlgorithms
    {
	    get => _comparisonAlgorithms;
	    private set => SetProperty(ref _comparisonAlgorithms, value);
    }
 
    public ObservableCollection<string> Blacklist => _blacklist;
    
    public bool SafeScan
    {
	    get => _safeScan;
	    set
	    {
		    if (value != _safeScan && _isLoaded)
		    {
			    SetProperty(ref _safeScan, value);
			    SaveExpertSettings();
		    }
		    else
		    {
			    SetProperty(ref _safeScan, value);
		    }
	    }
    }
    
    public FileFilter DocumentFilter
    {
	    get => _documentFilter;
	    set => SetProperty(ref _documentFilter, value);
    }

    public FileFilter CustomFilter
    {
	    get => _customFilter;
	    set => SetProperty(ref _customFilter, value);
    }

    public FileFilter ImageFilter
    {
	    get => _imageFilter;
	    set => SetProperty(ref _imageFilter, value);
    }

    public FileFilter MediaFilter
    {
	    get => _mediaFilter;
	    set => SetProperty(ref _mediaFilter, value);
    }

    public ObservableCollection<string> FilterCollection
    {
	    get => _filterCollection;
	    private set => SetProperty(ref _filterCollection, value);
    }

    public List<FileFilter> FilterList
    {
	    get => _filterList;
	    private set => SetProperty(ref _filterList, value);
    }

    public bool SearchExpanded
    {
	    get => _searchExpanded;
	    set => SetProperty(ref _searchExpanded, value);
    }

    public bool BlacklistExpanded
    {
	    get => _blacklistExpanded;
	    set => SetProperty(ref _blacklistExpanded, value);
    }

    public bool FileTypeExpanded
    {
	    get => _fileTypeExpanded;
	    set => SetProperty(ref _fileTypeExpanded, value);
    }
    
    public string AddCustomFilterText
    {
	    get => _addCustomFilterText;
	    set => SetProperty(ref _addCustomFilterText, value);
    }
    
    /// <summary>
    /// The index is cast directly to FilterType, so the order of the bound list must match the
    /// numeric order of the enum values. For example, index 0 becomes the enum value 0.
    /// </summary>
    public int SelectedIndexFileType
    {
	    get => _selectedIndexFileType;
	    set
	    {
		    SetProperty(ref _selectedIndexFileType, value);
		    SelectedFileType = (FilterType)_selectedIndexFileType; 
	    } 
    }
    
    public FilterType SelectedFileType
    {
	    get => _selectedFileType;
	    set => SetProperty(ref _selectedFileType, value);
    }
    
    public bool IsAutoScanActive
    {
	    get => _isAutoScanActive;
	    set => SetProperty(ref _isAutoScanActive, value);
    }

    public bool IsLanvenex => App.IsLanvenex || App.IsLanvenexPrint;

    public bool IsFileTypeFiltered
    {
	    get => _isFileTypeFiltered;
	    set
	    {
		    if (value != _isFileTypeFiltered && _isLoaded)
		    {
			    SetProperty(ref _isFileTypeFiltered, value);
			    SaveExpertSettings();
		    }
		    else
		    {
			    SetProperty(ref _isFileTypeFiltered, value);
		    }
	    }
    }

	#region Commands
	public ICommand RemoveBlacklistItemCommand { get; private set; }
    public ICommand AddBlacklistItemCommand { get; private set; }
    public ICommand RemoveCustomFilterCommand { get; private set; }
    public ICommand AddCustomFilterCommand { get; private set; }
    public ICommand ClearFilterListCommand { get; private set; }
    public ICommand SelectAllCommand { get; private set; }
    public ICommand ToggleFileExtensionCommand { get; private set; }
    public ICommand ClearAllCommand { get; private set; }
    public ICommand OpenAutoScanCommand { get; private set; }

    #endregion

    private void ProviderItemChange(object sender, NotifyCollectionChangedEventArgs e)
	{
		// Each provider item added to the collection gets BlacklistChange attached, so its
		// checkbox drives the blacklist.
		if (e.NewItems.Count > 0)
		{
			foreach (var newCloudProviderItem in e.NewItems)
			{
				((CloudProviderItem)newCloudProviderItem).PropertyChanged += BlacklistChange;
			}
		}
	}
	/// <summary>
	/// Mirrors a provider item's IsBlacklisted flag into Blacklist, matching the property name
	/// without regard to case. It saves only when Blacklist actually changes, so setting the flag
	/// to a state that already matches the list does nothing.
	/// </summary>
	private void BlacklistChange(object? sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName.Equals("IsBlacklisted", StringComparison.OrdinalIgnoreCase))
		{
			var path = ((CloudProviderItem)sender!).Path;
				
			if (((CloudProviderItem)sender!).IsBlacklisted)
			{
				if (!Blacklist.Contains(path))
				{
					Blacklist.Add(path);
					SaveExpertSettings();
				}
			}
			else
			{
				if (Blacklist.Contains(path))
				{
					Blacklist.Remove(path);
					SaveExpertSettings();
				}
			}
		}
	}
	/// <summary>
	/// Providers that are not installed are skipped. An installed provider yields one item per path
	/// of each path type it reports. IsBlacklisted is set in the initializer, before the item is
	/// added and hooked, so creating the item raises no save.
	/// </summary>
	private void AddCloudProviderItemToBlacklistOptionIfInstalled(CloudProvider provider)
	{
		if (!_cloudManager.IsInstalled(provider)) return;

		foreach (var (type, paths) in _cloudManager.GetPaths(provider))
		{
			foreach (var path in paths)
			{
				var item = new CloudProviderItem
				{
					Provider      = provider,
					Type          = type,
					Path          = path,
					IsBlacklisted = _userConfig.Blacklist.Contains(path)
				};

				CloudProviderItems?.Add(item);
			}
		}
	}
	
	#region CommandFunctions
    private bool HasListItems(object obj)
    {
	    return FilterCollection.Count > 0;
    }
    
    private bool IsInputValid(object obj)
    {
	    // Compares the text with spaces removed against the names already listed, so " jpg" counts
	    // as a duplicate of "jpg".
	    return !string.IsNullOrWhiteSpace(AddCustomFilterText) && !FilterCollection.Contains(AddCustomFilterText.Replace(" ", ""));
    }
    
    /// <summary>
    /// Clears the shown names and the custom extensions, then deselects the three templates. Each
    /// deselection can route through UpdateFilter to remove names from a list that is already
    /// empty. The emptied state is saved at the end.
    /// </summary>
    private void ClearFilterList(object obj)
    {
	    _log?.Info("[CMD] Clearing filter list...");
	    FilterCollection.Clear();
	    CustomFilter.FileExtensions.Clear();
	    ImageFilter.IsSelected    = false;
	    DocumentFilter.IsSelected = false;
	    MediaFilter.IsSelected    = false;
	    SaveExpertSettings();
    }
    
    private void UpdateFilter(object? sender, PropertyChangedEventArgs e)
    {
	    // A change to either selection or extensions re-applies the filter's selection state to
	    // FilterList and FilterCollection.
	    if (e.PropertyName == "IsSelected")
	    {
		    ManageTemplateConnection((FileFilter)sender!);
	    }

	    if (e.PropertyName == "FileExtensions")
	    {
		    ManageTemplateConnection((FileFilter)sender!);
	    }
    }
    
        /// <summary>
        /// Removes spaces and dots, then splits on commas, or on semicolons if there is no comma.
        /// For example, ".jpg, .png" becomes "jpg,png" and then "jpg" and "png". A comma takes
        /// precedence, so an input with both separators splits only on commas. Empty pieces and
        /// names already listed are skipped.
        /// </summary>
        private void AddCustomFilter(object obj)
    {
	    var filterText = AddCustomFilterText.Replace(" ", "").Replace(".", "");
	    string[] filters = null;

	    if (filterText.Contains(","))
	    {
		    filters = filterText.Split(",".ToCharArray());
	    }
	    else if (filterText.Contains(";"))
	    {
		    filters = filterText.Split(";".ToCharArray());
	    }

	    if (filters != null)
	    {
		    foreach (var filter in filters)
		    {
			    if (!string.IsNullOrWhiteSpace(filter) && !FilterCollection.Contains(filter))
			    {
				    _log?.Info("[CMD] Adding custom filter item: " + filter);
				    FilterCollection.Add(filter);
				    CustomFilter.FileExtensions.Add(new FileExtension(filter));
			    }
		    }
	    }
	    else
	    {
		    if (!FilterCollection.Contains(filterText))
		    {
			    _log?.Info("[CMD] Adding custom filter item: " + filterText);
			    FilterCollection.Add(filterText);
			    CustomFilter.FileExtensions.Add(new FileExtension(filterText));
		    }
	    }

	    // Resetting the text also makes IsInputValid false until new text is typed.
	    AddCustomFilterText = "";

	    SaveExpertSettings();
    }
    
    private void RemoveCustomFilter(object obj)
    {
	    // Accepts either a FileExtension or a plain extension name as the command parameter.
	    var filterItem = obj as FileExtension ?? new FileExtension((string)obj);
	    _log?.Info($"[CMD] Removing filter item: {filterItem}");

	    // If the extension belongs to a template rather than to the custom filter, that template
	    // is deselected and all its extensions are copied into the custom filter first. Removing
	    // one image extension therefore leaves the remaining image extensions behind as custom
	    // entries.
	    if (!CustomFilter.FileExtensions.Any(a => a.ExtensionName == filterItem.ExtensionName))
	    {
		    if (ImageFilter.FileExtensions.Any(a => a.ExtensionName == filterItem.ExtensionName))
		    {
			    ImageFilter.IsSelected = false;
			    _log?.Info("Moving image filters to custom...");
			    // Deselecting the template just before this loop can remove its names from
			    // FilterCollection through UpdateFilter. This loop adds back every name not yet in
			    // the custom filter.
			    foreach (var extensionName in ImageFilter.FileExtensions.Select(entry => entry.ExtensionName))
			    {
				    if (!CustomFilter.FileExtensions.Any(a => a.ExtensionName == extensionName))
				    {
					    CustomFilter.FileExtensions.Add(new FileExtension(extensionName));
					    FilterCollection.Add(extensionName);
				    }
			    }
		    }
		    else if (DocumentFilter.FileExtensions.Any(a => a.ExtensionName == filterItem.ExtensionName))
		    {
			    DocumentFilter.IsSelected = false;
			    _log?.Info("Moving document filters to custom...");
			    foreach (var extensionName in DocumentFilter.FileExtensions.Select(entry => entry.ExtensionName))
			    {
				    if (!CustomFilter.FileExtensions.Any(a => a.ExtensionName == extensionName))
				    {
					    CustomFilter.FileExtensions.Add(new FileExtension(extensionName));
					    FilterCollection.Add(extensionName);
				    }
			    }
		    }
		    else if (MediaFilter.FileExtensions.Any(a => a.ExtensionName == filterItem.ExtensionName))
		    {
			    MediaFilter.IsSelected = false;
			    _log?.Info("Moving media filters to custom...");
			    foreach (var extensionName in MediaFilter.FileExtensions.Select(entry => entry.ExtensionName))
			    {
				    if (!CustomFilter.FileExtensions.Any(a => a.ExtensionName == extensionName))
				    {
					    CustomFilter.FileExtensions.Add(new FileExtension(extensionName));
					    FilterCollection.Add(extensionName);
				    }
			    }
		    }
	    }

	    // The requested name is removed only after any copying, so it is the one extension that
	    // does not survive the move.
	    if (FilterCollection.Contains(filterItem.ExtensionName))
	    {
		    FilterCollection.Remove(filterItem.ExtensionName);
	    }
	    if (CustomFilter.FileExtensions.Any(a => a.ExtensionName == filterItem.ExtensionName))
	    {
		    CustomFilter.FileExtensions.Remove(CustomFilter.FileExtensions.First(a => a.ExtensionName == filterItem.ExtensionName));
	    }

	    SaveExpertSettings();
    }
    
    private void ManageTemplateConnection(FileFilter filter)
    {
	    if (filter.IsSelected)
	    {
		    AddFilterTemplateToCollection(filter);
	    }
	    else
	    {
		    RemoveFilterTemplateFromCollection(filter);
	    }
    }
    
    /// <summary>
    /// Does nothing when the filter or its extensions are null. If FilterList has no entry of this
    /// filter's type, the filter itself is marked selected and added. Its extension names are then
    /// appended to FilterCollection without duplicates.
    /// </summary>
    private void AddFilterTemplateToCollection(FileFilter filter)
    {
	    if (filter?.FileExtensions != null)
	    {
		    var template = FilterList.Find(x => x.FilterType == filter.FilterType);

		    if (template == null)
		    {
			    template            = filter;
			    template.IsSelected = true;
			    FilterList.Add(template);
		    }

		    foreach (var item in filter.FileExtensions.Select(entry => entry.ExtensionName))
		    {
			    if (!FilterCollection.Contains(item))
			    {
				    FilterCollection.Add(item);
			    }
		    }
	    }
    }

    /// <summary>
    /// Deselects and drops the FilterList entry of the same type if one exists. It then removes
    /// each of this filter's extension names from FilterCollection.
    /// </summary>
    private void RemoveFilterTemplateFromCollection(FileFilter filter)
    {
	    if (filter?.FileExtensions != null)
	    {
		    var template = FilterList.Find(x => x.FilterType == filter.FilterType);
		    
		    if (FilterList.Contains(template))
		    {
			    template!.IsSelected = false;
			    FilterList.Remove(template);
		    }

		    foreach (var item in filter.FileExtensions.Select(entry => entry.ExtensionName))
		    {
			    FilterCollection.Remove(item);
		    }
	    }
    }
    
    /// <summary>
    /// Removes the path and saves, then unticks the first provider item with that path. Unticking
    /// triggers BlacklistChange, which finds the path already gone and does not save again.
    /// </summary>
    private void RemoveBlacklistItem(object obj)
    {
	    var path = (string)obj;
	    _log?.Info("[CMD] Removing blacklist item: " + path);
	    Blacklist.Remove(path);
	    SaveExpertSettings();
	    var entries = CloudProviderItems.Where(a => a.Path == path);

	    if (entries.Any())
	    {
		    entries.FirstOrDefault()!.IsBlacklisted = false;
	    }
    }
    
    /// <summary>
    /// Opens a modal folder picker. A cancelled dialog changes nothing, a path already listed is
    /// not added again, and a confirmed choice is logged in either case.
    /// </summary>
    private void AddFolder(object obj)
    {
	    var browser = new VistaFolderBrowserDialog();

	    if (browser.ShowDialog() == true)
	    {
		    var path = browser.SelectedPath;
		    if (!Blacklist.Contains(browser.SelectedPath))
		    {
			    Blacklist.Add(browser.SelectedPath);
			    SaveExpertSettings();
		    }

		    _log?.Info("[CMD] Add folder to blacklist: " + path);
	    }
    }
    #endregion
    
    #region Configuration
    /// <summary>
    /// Runs while _isLoaded is still false, so the property assignments here do not trigger saves.
    /// _isLoaded is set only as the last step.
    /// </summary>
    private void LoadExpertSettings()
	    {
		    _userConfig = _configurationService.GetExpertConfiguration();
		    
		    // UI stuff
		    if (_userConfig.LastOpenedExpanders != null)
		    {
			    // Expanders only open here. One missing from the stored list keeps its field
			    // default, so Blacklist starts expanded and the others start collapsed.
			    foreach (var expander in _userConfig.LastOpenedExpanders)
			    {
				    switch (expander)
				    {
					    case ExpertSettingsExpander.Search:
						    SearchExpanded = true;
						    break;
					    case ExpertSettingsExpander.FileType:
						    FileTypeExpanded = true;
						    break;
					    case ExpertSettingsExpander.Blacklist:
						    BlacklistExpanded = true;
						    break;
				    }
			    }
		    }
		    
		    IncludeHiddenFiles = _userConfig.IncludeHiddenFiles;
		    IsFileTypeFiltered = _userConfig.IsFileTypeFiltered;
		    SafeScan           = _userConfig.SafeScan;

		    // Maps the stored 4096 to the labelled list entry so the selection matches an item.
		    // Any other threshold is shown as its plain number.
		    if (_userConfig.MinSizeThreshold == 4096)
		    {
			    SelectedMinSize = "4096 " + _language?.GetTranslation("FileFusion.ExpertSettings.Recommended");
		    }
		    else
		    {
			    SelectedMinSize = _userConfig.MinSizeThreshold.ToString();
		    }
		    
		    if (_userConfig.Algorithm == ComparisonAlgorithm.Hash)
		    {
			    SelectedComparisonAlgorithm = ComparisonAlgorithm.Hash + " " + _language?.GetTranslation("FileFusion.ExpertSettings.Recommended");
		    }
		    else
		    {
			    SelectedComparisonAlgorithm = _userConfig.Algorithm.ToString();
		    }

		    _onlyMediaFilesAllowed = _userConfig.OnlyMediaFiles;

		    // An empty stored filter list falls back to all default filters from FilterHelper,
		    // built with the application-wide language.
		    if (_userConfig.Filters.Count == 0)
		    {
			    FilterList = FilterHelper.GetAllFilters(AbstractApplication.Language, true);
		    }
		    else
		    {
			    FilterList = _userConfig.Filters;
		    }

		    // Blacklist additions are queued on the dispatcher rather than applied immediately.
		    // During construction CloudProviderItems is still empty here, so the inner loop finds
		    // nothing, and the provider items instead read _userConfig.Blacklist when they are
		    // created.
		    foreach (var path in _userConfig.Blacklist)
		    {
			    _dispatcher.BeginInvoke(() =>
			    {
				    Blacklist.Add(path);
			    });

			    foreach (var item in CloudProviderItems.Where(i => path.Equals(i.Path)))
			    {
				    _dispatcher.BeginInvoke(() =>
				    {
					    item.IsBlacklisted = true;
				    });
			    }
		    }

		    _isLoaded = true;
	    }

    private void SaveExpertSettings()
    {
	    // Reverses the display strings. "Hash" plus its suffix becomes Hash and "Bit" is parsed to
	    // Bit. Likewise "4096 …" becomes 4096 and "2048" becomes 2048.
	    var comparisonAlgorithm = ComparisonAlgorithm.Hash;
	    if (!SelectedComparisonAlgorithm.StartsWith(ComparisonAlgorithm.Hash.ToString()))
	    {
		    comparisonAlgorithm = (ComparisonAlgorithm)Enum.Parse(typeof(ComparisonAlgorithm), SelectedComparisonAlgorithm);
	    }

	    var minSize = 4096;
	    if (!SelectedMinSize.StartsWith("4096"))
	    {
		    minSize = int.Parse(SelectedMinSize);
	    }
	    
    	// The pattern matches whenever FileExtensions is non-null, because any count is at least
    	// zero. The stored custom entry is then replaced by CustomFilter, or dropped and logged
    	// when CustomFilter has no extensions.
    	if (CustomFilter.FileExtensions is { Count: >= 0 })
	    {
		    CustomFilter.IsSelected = true;
		    var customTemplate      = FilterList.Find(x => x.FilterType == FilterType.Custom);
		    if (customTemplate != null)
		    {
			    FilterList.Remove(customTemplate);
		    }

		    if (CustomFilter.FileExtensions.Any())
		    {
			    FilterList.Add(CustomFilter);
		    }
		    else
		    {
			    _log?.Info("No Custom-Entry is set in CustomFilter!");
		    }
	    }

	    // Each selected template replaces the stored entry of its type with the live instance. An
	    // unselected template leaves FilterList as it is.
	    if (ImageFilter.IsSelected)
	    {
		    var imageTemplate = FilterList.Find(x => x.FilterType == FilterType.Image);
		    if (imageTemplate != null)
		    {
			    FilterList.Remove(imageTemplate);
		    }

		    FilterList.Add(ImageFilter);
	    }

	    if (DocumentFilter.IsSelected)
	    {
		    var documentTemplate = FilterList.Find(x => x.FilterType == FilterType.Document);
		    if (documentTemplate != null)
		    {
			    FilterList.Remove(documentTemplate);
		    }

		    FilterList.Add(DocumentFilter);
	    }

	    if (MediaFilter.IsSelected)
	    {
		    var mediaTemplate = FilterList.Find(x => x.FilterType == FilterType.Media);
		    if (mediaTemplate != null)
		    {
			    FilterList.Remove(mediaTemplate);
		    }

		    FilterList.Add(MediaFilter);
	    }
	    
	    var lastOpenedExpanders = new List<ExpertSettingsExpander>();

	    if (BlacklistExpanded)
	    {
		    lastOpenedExpanders.Add(ExpertSettingsExpander.Blacklist);
	    }
	    
	    if (SearchExpanded)
	    {
		    lastOpenedExpanders.Add(ExpertSettingsExpander.Search);
	    }
	    
	    if (FileTypeExpanded)
	    {
		    lastOpenedExpanders.Add(ExpertSettingsExpander.FileType);
	    }

	    // Builds a fresh snapshot. Blacklist is copied into a new collection, while Filters shares
	    // the live FilterList instance.
	    _userConfig = new ExpertConfiguration
	    {
		    IncludeHiddenFiles = IncludeHiddenFiles,
		    SafeScan           = SafeScan,
		    Algorithm          = comparisonAlgorithm,
		    MinSizeThreshold   = minSize,
		    OnlyMediaFiles     = _onlyMediaFilesAllowed,
		    Blacklist          = [..Blacklist],
		    Filters            = FilterList,
		    LastOpenedExpanders = lastOpenedExpanders,
		    IsFileTypeFiltered = IsFileTypeFiltered
	    };

	    _configurationService.SaveExpertSettings(_userConfig);
    }

    #endregion
    
    #region ClearAndSelect
    private bool CanClearOrSelectAll(object obj)
    {
	    // For Lanvenex builds, only the Media filter can be bulk-selected or cleared. Otherwise
	    // every type is allowed. The parameter must be a FilterType.
	    return !IsLanvenex || (FilterType)obj == FilterType.Media;
    }
    
    private void SelectAll(object obj)
    {
	    // Checks every extension of the chosen filter and marks the filter selected before saving.
	    // Each lookup by name finds the first extension with that name.
	    var filter = (FilterType)obj;

	    switch (filter)
	    {
		    case FilterType.Image:
			    foreach (var item in ImageFilter.FileExtensions)
			    {
				    ImageFilter.FileExtensions.FirstOrDefault(a => a.ExtensionName == item.ExtensionName)!.IsChecked =
					    true;
			    }
			    ImageFilter.IsSelected = true;
			    break;
		    case FilterType.Document:
			    foreach (var item in DocumentFilter.FileExtensions)
			    {
				    DocumentFilter.FileExtensions.FirstOrDefault(a => a.ExtensionName == item.ExtensionName)!
					    .IsChecked = true;
			    }
			    DocumentFilter.IsSelected = true;
			    break;
		    case FilterType.Media:
			    foreach (var item in MediaFilter.FileExtensions)
			    {
				    MediaFilter.FileExtensions.FirstOrDefault(a => a.ExtensionName == item.ExtensionName)!.IsChecked =
					    true;
			    }
			    MediaFilter.IsSelected = true;
			    break;
		    case FilterType.Custom:
			    foreach (var item in CustomFilter.FileExtensions)
			    {
				    CustomFilter.FileExtensions.FirstOrDefault(a => a.ExtensionName == item.ExtensionName)!.IsChecked =
					    true;
			    }
			    CustomFilter.IsSelected = true;
			    break;
	    }
	    
	    SaveExpertSettings();
    }
    
    private void ToggleFileExtension(object obj)
    {
	    // Copies the checked state from the passed extension onto the first filter holding that
	    // name, searching Custom, then Image, then Document, then Media, and marks that filter
	    // selected. A name in no filter changes nothing, but the settings are still saved.
	    var extension = (FileExtension)obj;
	    if (CustomFilter.FileExtensions.Any(a => a.ExtensionName == extension.ExtensionName))
	    {
		    CustomFilter.FileExtensions.FirstOrDefault(a => a.ExtensionName == extension.ExtensionName)!.IsChecked =
			    extension.IsChecked;
		    CustomFilter.IsSelected = true;
	    }
	    else if (ImageFilter.FileExtensions.Any(a => a.ExtensionName == extension.ExtensionName))
	    {
		    ImageFilter.FileExtensions.FirstOrDefault(a => a.ExtensionName == extension.ExtensionName)!.IsChecked = extension.IsChecked;
		    ImageFilter.IsSelected = true;
	    }
	    else if (DocumentFilter.FileExtensions.Any(a => a.ExtensionName == extension.ExtensionName))
	    {
		    DocumentFilter.FileExtensions.FirstOrDefault(a => a.ExtensionName == extension.ExtensionName)!.IsChecked =
			    extension.IsChecked;
		    DocumentFilter.IsSelected = true;
	    }
	    else if (MediaFilter.FileExtensions.Any(a => a.ExtensionName == extension.ExtensionName))
	    {
		    MediaFilter.FileExtensions.FirstOrDefault(a => a.ExtensionName == extension.ExtensionName)!.IsChecked =
			    extension.IsChecked;
		    MediaFilter.IsSelected = true;
	    }
	    
	    SaveExpertSettings();
    }
    
    private void ClearAll(object obj)
    {
	    // Unchecks each extension of the chosen filter but keeps the filter selected, so it stays
	    // in FilterList on save with all entries unchecked.
	    var filter = (FilterType)obj;

	    switch (filter)
	    {
		    case FilterType.Image:
			    foreach (var item in ImageFilter.FileExtensions)
			    {
				    ImageFilter.FileExtensions.FirstOrDefault(a => a.ExtensionName == item.ExtensionName)!.IsChecked =
					    false;
			    }
			    ImageFilter.IsSelected = true;
			    break;
		    case FilterType.Document:
			    foreach (var item in DocumentFilter.FileExtensions)
			    {
				    DocumentFilter.FileExtensions.FirstOrDefault(a => a.ExtensionName == item.ExtensionName)!
					    .IsChecked = false;
			    }
			    DocumentFilter.IsSelected = true;
			    break;
		    case FilterType.Media:
			    foreach (var item in MediaFilter.FileExtensions)
			    {
				    MediaFilter.FileExtensions.FirstOrDefault(a => a.ExtensionName == item.ExtensionName)!.IsChecked =
					    false;
			    }
			    MediaFilter.IsSelected = true;
			    break;
		    case FilterType.Custom:
			    foreach (var item in CustomFilter.FileExtensions)
			    {
				    CustomFilter.FileExtensions.FirstOrDefault(a => a.ExtensionName == item.ExtensionName)!.IsChecked =
					    false;
			    }
			    CustomFilter.IsSelected = true;
			    break;
	    }
	    
	    SaveExpertSettings();
    }
    #endregion

    private void Language_LanguageChanged(LanguageMeta newLanguage)
    {
	    // Rebuilds the combined label from both translations whenever the language switches.
	    SafeScanRecommended = _language?.GetTranslation("FileFusion.ExpertSettings.SafeScan") + " " + _language?.GetTranslation("FileFusion.ExpertSettings.Recommended");
    }
    
    private void OpenAutoScan(object obj)
    {
	    // Trigger GoToView with AutoScanView
	    _messageHub.Publish(new GoToView(FileFusion.Model.Enum.View.AutoScan));
    }
    
        private void SetIsAutoScanActive(bool isAutoScanRunning)
    {
	    IsAutoScanActive = isAutoScanRunning;
    }
}
