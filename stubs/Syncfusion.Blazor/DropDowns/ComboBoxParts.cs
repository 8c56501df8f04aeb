// Stands in for Syncfusion.Blazor's combo box parts (not served by any registry): the field settings, events
// and templates that sit inside an SfComboBox and render nothing, plus the event args it raises.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.DropDowns;

internal interface IComboBoxHost
{
    void Register(object part);
}

internal static class ComboBoxHost
{
    public static void Register(IComboBoxHost? host, object part) =>
        (host ?? throw new InvalidOperationException($"{part.GetType().Name} must be placed inside an SfComboBox.")).Register(part);
}

/// <summary>Names the item properties holding each item's shown text and its value.</summary>
public class ComboBoxFieldSettings : ComponentBase
{
    [CascadingParameter] private IComboBoxHost? Host { get; set; }
    [Parameter] public string? Text { get; set; }
    [Parameter] public string? Value { get; set; }
    protected override void OnInitialized() => ComboBoxHost.Register(Host, this);
}

public class ComboBoxEvents<TValue, TItem> : ComponentBase
{
    [CascadingParameter] private IComboBoxHost? Host { get; set; }
    /// <summary>An item was picked from the list (or typed exactly).</summary>
    [Parameter] public EventCallback<SelectEventArgs<TItem>> OnValueSelect { get; set; }
    /// <summary>Text matching no item was committed (Enter or leaving the box) while AllowCustom.</summary>
    [Parameter] public EventCallback<CustomValueSpecifierEventArgs<TItem>> CustomValueSpecifier { get; set; }
    /// <summary>The list below the box closed.</summary>
    [Parameter] public EventCallback<ClosedEventArgs> Closed { get; set; }
    protected override void OnInitialized() => ComboBoxHost.Register(Host, this);
}

public class ComboBoxTemplates<TItem> : ComponentBase
{
    [CascadingParameter] private IComboBoxHost? Host { get; set; }
    /// <summary>Shown in the list when the typed text matches no item.</summary>
    [Parameter] public RenderFragment? NoRecordsTemplate { get; set; }
    protected override void OnInitialized() => ComboBoxHost.Register(Host, this);
}

public class SelectEventArgs<TItem>
{
    public TItem ItemData { get; set; } = default!;
}

public class CustomValueSpecifierEventArgs<TItem>
{
    public string Text { get; set; } = "";
    /// <summary>Left null, the typed text becomes the value; set, the value is taken from this item.</summary>
    public TItem Item { get; set; } = default!;
}

public class ClosedEventArgs
{
}
