/*
 * Holds one policy's name and description together with a selection flag that raises change
 * notifications for binding.
 */
using BluePrismCnv.ViewModels;
using CommunityToolkit.Mvvm.ComponentModel;

namespace BluePrismCnv.Business.Presentations.Models;

/// <summary>
/// One conversion policy in the policies drop-down.
/// </summary>
public class PoliticVM(in PolicyNameDescription nameDescription, in bool isSelected) : ObservableObject
{
    private bool _isSelected = isSelected;

    public string Name { get; } = nameDescription.Name;

    public string? Description { get; } = nameDescription.Description;

    public bool IsSelected
    {
        get => _isSelected;
        // SetProperty raises PropertyChanged only when the value actually changes.
        set => SetProperty(ref _isSelected, value);
    }
}
