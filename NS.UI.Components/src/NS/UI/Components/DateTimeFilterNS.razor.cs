/*
 * Lets a user edit a minimum and maximum date and reports each edit to the parent. OnInitialized
 * copies the MinValue and MaxValue parameters into a private model, wraps that model in an
 * EditContext and subscribes to its field changes. Each change sends the model to
 * OnDateFilterChanged, and Dispose detaches the handler.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace NS.UI.Components;

public partial class DateTimeFilterNS : ComponentBase, IDisposable
{
    private EditContext editContext;

    public class DateTimeFilterModelNS: IEquatable<DateTimeFilterModelNS>
    {
        public DateTime? MinValue { get; set; }
        public DateTime? MaxValue { get; set; }

        /// <summary>
        /// Two models are equal when both bounds match, and a null bound equals only another null
        /// bound.
        /// </summary>
        public bool Equals(DateTimeFilterModelNS? other)
        {
            if (other is null) return false;

            return (MinValue.Equals(other.MinValue) && MaxValue.Equals(other.MaxValue));
        }

        public override bool Equals(object? other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            return other is DateTimeFilterModelNS model && Equals(model);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(MinValue, MaxValue);
        }
    }

    private DateTimeFilterModelNS _model = new DateTimeFilterModelNS();

    [Parameter]
    public EventCallback<DateTimeFilterModelNS> OnDateFilterChanged { get; set; }

    [Parameter]
    public DateTime? MinValue { get; set; }

    [Parameter]
    public DateTime? MaxValue { get; set; }

    protected override void OnInitialized()
    {
        // The parameters are copied only here, so later parameter values from the parent do not
        // reach the model.
        _model.MinValue = MinValue;
        _model.MaxValue = MaxValue;

        editContext = new EditContext(_model);
        editContext.OnFieldChanged += HandleFieldChanged;
    }

    private void HandleFieldChanged(object? sender, FieldChangedEventArgs e)
    {
        // The same _model instance is passed on every change, so the receiver holds a reference
        // that reflects later edits.
        OnDateFilterChanged.InvokeAsync(_model);
    }

    public void Dispose()
    {
        editContext.OnFieldChanged -= HandleFieldChanged;
    }
}
