/*
 * A bindable model of one duplicate group as ComparisonController fills it: its files, their
 * count, total space, selection and a saving rating. Every setter raises PropertyChanged through
 * SetProperty.
 */
using FusionGlobal.Enums;

namespace FusionGlobal.Models;

/// <summary>
/// A group of files with the same content.
/// </summary>
public class DuplicateBlock : BaseModel
{
    private string _blockName;
    private Duplicate[] _duplicates;
    private int _duplicateCount;
    private long _allocatedSpace;
    private bool _isSelected;
    private SavingPotential _savingPotential;

    public string BlockName
    {
        get => _blockName;
        set => SetProperty(ref _blockName, value);
    }

    public Duplicate[] Duplicates
    {
        get => _duplicates;
        set => SetProperty(ref _duplicates, value);
    }

    public int DuplicateCount
    {
        get => _duplicateCount;
        set => SetProperty(ref _duplicateCount, value);
    }

    /// <summary>
    /// One file's size times DuplicateCount. The saving is this minus one copy, so 3 × 10 MB = 30
    /// MB frees 20 MB.
    /// </summary>
    public long AllocatedSpace
    {
        get => _allocatedSpace;
        set => SetProperty(ref _allocatedSpace, value);
    }

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }

    /// <summary>
    /// Rated against the largest saving of the same comparison run, not on an absolute scale.
    /// </summary>
    public SavingPotential SavingPotential
    {
        get => _savingPotential;
        set => SetProperty(ref _savingPotential, value);
    }
}
