/*
 * ObservableCollection that adds many items while raising one collection-changed event instead of
 * one per item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace FileFusion.Model;

public class RangeObservableCollection<T> : ObservableCollection<T>
{
    private bool _suppressNotification;

    /// <summary>
    /// Every collection-changed event is dropped while the flag is set, including the per-item Add
    /// events raised inside AddRange.
    /// </summary>
    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        if (!_suppressNotification)
        {
            base.OnCollectionChanged(e);
        }
    }

    public void AddRange(IEnumerable<T> list)
    {
        if (list == null)
        {
            throw new ArgumentNullException(nameof(list), $"List for AddRange in RangeObservable is null");
        }

        _suppressNotification = true;

        foreach (var item in list)
        {
            Add(item);
        }

        _suppressNotification = false;

        // Raises one Add event listing every item; three items give a single event whose NewItems
        // has count 3.
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, list.ToArray()));
    }
}
