/*
 * Immutable message that names a changed setting, gives its value as a string and records whether
 * the settings view made the change.
 */
namespace FileFusion.Model.Messages;

public class AppSettingsChanged
{
    public string PropertyName { get; }

    public string PropertyValue { get; }

    public bool ChangedBySettingsView { get; }

    public AppSettingsChanged(string propertyName, string propertyValue, bool changedBySettingsView)
    {
        PropertyName = propertyName;
        ChangedBySettingsView = changedBySettingsView;
        PropertyValue = propertyValue;
    }
}
