// Stands in for Syncfusion.Blazor's FloatLabelType (not served by any registry).
namespace Syncfusion.Blazor.Inputs;

/// <summary>How an input shows its Placeholder: only inside the box, always as a label above it, or as a label once filled.</summary>
public enum FloatLabelType { Never, Always, Auto }
