// Stands in for Syncfusion.Blazor's progress button settings (not served by any registry): child components
// of SfProgressButton that render nothing.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.SplitButtons;

/// <summary>Where the spinner goes while the button shows progress; Center shows it in place of the text.</summary>
public enum SpinPosition { Left, Right, Center }

/// <summary>The stand-in plays no animations, so None is the only effect.</summary>
public enum AnimationEffect { None }

public class ProgressButtonSpinSettings : ComponentBase
{
    [CascadingParameter] private SfProgressButton? Button { get; set; }
    [Parameter] public SpinPosition Position { get; set; }
    protected override void OnInitialized() => Button?.Register(this);
}

public class ProgressButtonAnimationSettings : ComponentBase
{
    [Parameter] public AnimationEffect Effect { get; set; }
}
