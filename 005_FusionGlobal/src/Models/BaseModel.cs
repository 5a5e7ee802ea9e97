using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FusionGlobal.Models;

/// <summary>
/// Base of the bindable models: raises PropertyChanged when a property changes.
/// </summary>
public class BaseModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    public void InvokePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Returns false and raises nothing when the value is unchanged.
    /// </summary>
    protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
            return false;

        field = value;
        InvokePropertyChanged(propertyName);
        return true;
    }
}
