namespace NS.Core.Model;

/// <summary>
/// One line of a user's checklist summary: the period the checklists start in.
/// </summary>
public class ContactChecklist
{
    public DateTime StartOfPeriod { get; set; }
}
