/*
 * Loads the groups for the TenantCode parameter once, at initialization. On failure it logs the
 * exception with the tenant code, keeps the exception message and leaves _groups at its previous
 * value, which is empty at first.
 */
using Microsoft.AspNetCore.Components;
using B3.Common.Logging;
using NS.UI.DataAccess.Queries;
using NS.Core.Model;
using System;
using System.Threading.Tasks;

namespace NS.UI.Components;

public partial class MyGroups : ComponentBase
{
    [Parameter]
    public string? TenantCode { get; set; }

    [Inject]
    private IErrorLogger ErrorLogger { get; set; } = default!;

    [Inject]
    private IGroupQueries GroupQueries { get; set; } = default!;

    private string? _errorMessage;

    private Group[] _groups = [];

    protected override async Task OnInitializedAsync()
    {
        try
        {
            _errorMessage = null;

            _groups = await GroupQueries.GetGroups(TenantCode);
        }
        catch (Exception ex)
        {
            ErrorLogger.AddToErrorLog(ex, LogMetaData.Create(TenantCode));
            _errorMessage = ex.Message;
        }
    }
}
