/*
 * Holds an extension name and a checked flag, each set through the base model's SetProperty. The
 * constructor marked for JSON lets the deserializer build instances, and the flag defaults to true
 * when omitted.
 */
using FusionGlobal.Models;
using System.Text.Json.Serialization;

namespace FusionGlobal.Filter;

public class FileExtension : BaseModel
{
    private string _extensionName;
    private bool _isChecked;

    public string ExtensionName
    {
        get => _extensionName;
        set => SetProperty(ref _extensionName, value);
    }

    public bool IsChecked
    {
        get => _isChecked;
        set => SetProperty(ref _isChecked, value);
    }

    [JsonConstructor]
    public FileExtension(string extensionName, bool isChecked = true)
    {
        IsChecked = isChecked;
        ExtensionName = extensionName;
    }
}
