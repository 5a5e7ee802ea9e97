/*
 * Holds the duplicate blocks for one monitor path and keeps CountToFuse equal to the sum of their
 * DuplicateCount values. The DuplicateBlocks setter moves the change subscription from the old
 * blocks to the new ones. After that, a count change in any block triggers a recount.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FusionGlobal.Models;

namespace FusionMonitoring.Model;

public class DuplicateResults : BaseModel
{
    public List<AutoScanDuplicate> DuplicateList { get; set; }
    public string MonitorPath { get; set; }
    private List<DuplicateBlock> _duplicateBlocks;

    private int _countToFuse;

    public int CountToFuse
    {
        get => _countToFuse;
        private set => SetProperty(ref _countToFuse, value);
    }

    public List<DuplicateBlock> DuplicateBlocks
    {
        get => _duplicateBlocks;
        set
        {
            // This is a reference comparison, so assigning the same list again does nothing and
            // blocks added to it later are not subscribed.
            if (_duplicateBlocks != value)
            {
                if (_duplicateBlocks != null)
                {
                    // Unhooking the old blocks stops them from changing this object's count after
                    // they are replaced.
                    foreach (var block in _duplicateBlocks)
                    {
                        block.PropertyChanged -= DuplicateBlock_PropertyChanged;
                    }
                }

                _duplicateBlocks = value;

                if (_duplicateBlocks != null)
                {
                    foreach (var block in _duplicateBlocks)
                    {
                        block.PropertyChanged += DuplicateBlock_PropertyChanged;
                    }
                }

                UpdateCountToFuse();
                InvokePropertyChanged(nameof(DuplicateBlocks));
            }
        }
    }

    private void DuplicateBlock_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(DuplicateBlock.DuplicateCount))
        {
            UpdateCountToFuse();
        }
    }

    private void UpdateCountToFuse()
    {
        // A null list gives 0, and blocks with counts 2 and 3 give 5.
        CountToFuse = DuplicateBlocks?.Sum(block => block.DuplicateCount) ?? 0;
    }

    public string ChangeDetectedFileName { get; set; }
}
