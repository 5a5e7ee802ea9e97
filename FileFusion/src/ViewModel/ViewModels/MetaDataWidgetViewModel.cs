/*
 * Builds a sorted list of name/value metadata pairs for the file at FilePath, shown by a widget
 * bound to this view model. LoadMetaData is the entry point: it resets state, sets the file name
 * and image flag, then calls GetMetaDataInfo. GetMetaDataInfo merges Windows Shell detail columns
 * from GetExtendedProperties with, for recognised images, the public properties of the first
 * frame's BitmapMetadata. Failures are logged and never thrown, so a partial or empty list can
 * result.
 */
using AbCommons.ViewModels;
using AbLanguage.Interface;
using AbLog.Commons.Interfaces;
using FusionGlobal.Helper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Windows.Media.Imaging;

namespace FileFusion.ViewModel.ViewModels;
public class MetaDataWidgetViewModel : BaseViewModel
{
	private readonly IAbLog _log;
	private readonly ILanguage _language;

	public List<KeyValuePair<string, string>> SortedMetaDataList { get; private set; }

	/// <summary>
	/// Case-insensitive names skipped both as Shell column names and as BitmapMetadata property
	/// names.
	/// </summary>
	private static readonly HashSet<string> _propertyBlacklist = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
	{
		"CanFreeze",
		"IsFixedSize",
		"IsFrozen",
		"IsReadOnly",
		"IsSealed",
		"Location"
	};

	private string _metaDataTitle;
	public string MetaDataTitle
	{
		get => _metaDataTitle;
		private set => SetProperty(ref _metaDataTitle, value);
	}

	private string _metaDataFileName;
	public string MetaDataFileName
	{
		get => _metaDataFileName;
		private set => SetProperty(ref _metaDataFileName, value);
	}

	private string _filePath;
	public string FilePath
	{
		get => _filePath;
		set => base.SetProperty(ref _filePath, value);
	}

	private bool _isImageFile;
	public bool IsImageFile
	{
		get => _isImageFile;
		private set => SetProperty(ref _isImageFile, value);
	}

	public string PreviewImage
	{
		get
		{
			// Reading this getter also resets IsImageFile to match the current path.
			IsImageFile = false;

			if (IsRecognisedImageFile(_filePath))
			{
				IsImageFile = true;
				return _filePath;
			}

			return null;
		}
	}
	/// <summary>
	/// True when no path is set or the list is empty; a null list with a path set gives false,
	/// because null == 0 is false.
	/// </summary>
	public bool IsMetaDataEmpty => string.IsNullOrEmpty(FilePath) || SortedMetaDataList?.Count == 0;

	public MetaDataWidgetViewModel(IAbLog log, ILanguage language)
	{
		_log = log;
		_language = language;
	}

	public void LoadMetaData()
	{
		SortedMetaDataList = null;
		IsImageFile = false;
		MetaDataFileName = string.Empty;

		if (!string.IsNullOrEmpty(FilePath))
		{
			// Assigned to the field directly, so no change event fires here; the explicit
			// notification below raises it.
			_metaDataFileName = new FileInfo(FilePath).Name;
			// Must be set before GetMetaDataInfo, which reads _isImageFile to choose the title.
			IsImageFile = IsRecognisedImageFile(FilePath);
			SortedMetaDataList = GetMetaDataInfo();
		}

		InvokePropertyChanged(nameof(SortedMetaDataList));
		InvokePropertyChanged(nameof(MetaDataTitle));
		InvokePropertyChanged(nameof(MetaDataFileName));
		InvokePropertyChanged(nameof(IsImageFile));
		InvokePropertyChanged(nameof(PreviewImage));
		InvokePropertyChanged(nameof(IsMetaDataEmpty));
	}

	private List<KeyValuePair<string, string>> GetMetaDataInfo()
	{
		var list = new List<KeyValuePair<string, string>>();

		try
		{
			MetaDataTitle = _isImageFile ? _language.GetTranslation("FileFusion.FindDuplicates.MetaData.TitlePreview") : _language.GetTranslation("FileFusion.FindDuplicates.MetaData.Title");

			var extProps = GetExtendedProperties(_filePath);
			// Shell properties are added first, so the outer catch still returns them if image
			// decoding fails.
			list.AddRange(extProps);

			if (IsImageFile)
			{
				using (Stream stream = File.Open(_filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					// Only the first frame's metadata is read; if it is not BitmapMetadata, no
					// image properties are added.
					var imageMeta = BitmapDecoder.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.Default).Frames[0].Metadata as BitmapMetadata;
					if (imageMeta != null)
					{
						foreach (var imageMetaDataPropertyInfo in typeof(BitmapMetadata).GetProperties())
						{
							try
							{
								if (!_propertyBlacklist.Contains(imageMetaDataPropertyInfo.Name))
								{
									// A null property value gives a null string, which the final
									// filter removes.
									list.Add(new KeyValuePair<string, string>(imageMetaDataPropertyInfo.Name, imageMetaDataPropertyInfo.GetValue(imageMeta, null)?.ToString()));
								}
							} 
							catch (Exception ex)
							{
								// One failing property is logged and skipped; the loop continues
								// with the rest.
								_log?.Warn($"Suppressed error accessing property '{imageMetaDataPropertyInfo.Name}' of {_filePath}.", ex);
							}
						}
					}

					stream.Close();
				}
			}
		}
		catch (Exception ex)
		{
			InvokePropertyChanged(nameof(IsMetaDataEmpty));
			_log?.Warn("Cannot read metadata properties from file.", ex);
		}

		// Entries with null or empty values are dropped and the rest are sorted by key with the
		// default string comparer.
		return list
			.Where(c => !string.IsNullOrEmpty(c.Value))
			.OrderBy(c => c.Key)
			.ToList();
	}

	[STAThread]
	private Dictionary<string, string> GetExtendedProperties(string filePath)
	{
		var propertiesData = new Dictionary<string, string>();

		try
		{
			var dirPath = Path.GetDirectoryName(filePath);
			var fileName = Path.GetFileName(filePath);

			var shellType = Marshal.GetTypeFromCLSID(new Guid("13709620-C279-11CE-A49E-444553540000"));

			Shell32.Shell shell = (Shell32.Shell)Activator.CreateInstance(shellType);
			Shell32.Folder dir = shell.NameSpace(dirPath);
			Shell32.FolderItem file = dir.ParseName(fileName);

			// Visits column indexes 0 through 319; a column with an empty header name is skipped.
			for (var index = -1; ++index < 320;)
			{
				var name = dir.GetDetailsOf(null, index);
				if (string.IsNullOrEmpty(name))
				{
					continue;
				}

				var value = dir.GetDetailsOf(file, index);
				if (!_propertyBlacklist.Contains(name))
				{
					// If two columns share a name, the first one found is kept.
					if (!propertiesData.ContainsKey(name))
					{
						propertiesData.Add(name, value);
					}
				}
			}

			Marshal.ReleaseComObject(shell);
			Marshal.ReleaseComObject(dir);
		}
		catch (Exception ex)
		{
			InvokePropertyChanged(nameof(IsMetaDataEmpty));
			_log?.Warn("Cannot read extended properties from file.", ex);
		}

		return propertiesData;
	}

	private static bool IsRecognisedImageFile(string fileName)
	{
		var extension = Path.GetExtension(fileName);
		if (string.IsNullOrEmpty(extension))
		{
			return false;
		}

		// Strips the leading dot, so ".jpg" is looked up as "jpg"; a path without an extension
		// returns false.
		return FilterHelper.Images.Contains(extension.Remove(0, 1));
	}
}
