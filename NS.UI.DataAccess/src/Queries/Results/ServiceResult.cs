namespace NS.UI.DataAccess.Queries.Results;

/// <summary>
/// The body a service sends with a validation error (400).
/// </summary>
public class ServiceResult
{
}
