[assembly: PropertyChanged.FilterType("BluePrismCnv.ViewModels.ConvertViewModel")]

namespace Universal.UI;

/// <summary>
/// Marks an auto-property whose setter raises PropertyChanged; PropertyChanged.Fody weaves it and
/// also raises the properties whose getters read it, such as the one named by leadTo.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class NotifyAttribute(string? leadTo = null) : Attribute
{
    public string? LeadTo { get; } = leadTo;
}
