/*
 * Blazor component that loads the tenant's notable things whose OwnedBy field is "admin", then
 * hand-builds markup showing them in two side-by-side columns, Sites and Assets, each sorted by
 * title. Each entry links to its own page and shows when it was last updated. Asset entries also
 * get a Tickets button. Navigation handlers build tenant-scoped URLs from TenantCode. A loading
 * failure is logged and shown as a red alert above the columns, and the columns then show their
 * "No ... Yet" placeholders.
 */
using B3.Common.Logging;
using B3.Common.OtherExtensions;
using B3.Data.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;
using NS.Core.Configuration;
using NS.Core.Model;
using NS.UI.DataAccess.Cache.ViewModels;
using NS.UI.DataAccess.Queries;
using NS.UI.DataAccess.UIQueries;
using NS.Core.Domain.Services;
using System.Linq;

namespace NS.UI.Components;

public class MyNotes : ComponentBase
{
    /// <summary>
    /// Raw SVG for the Back button icon; AddMarkupContent inserts it into the output without
    /// escaping.
    /// </summary>
    const string BackIconMarkup = "<svg class=\"icon\" xmlns=\"http://www.w3.org/2000/svg\" viewBox=\"0 0 512 512\"><path d=\"M41.4 233.4c-12.5 12.5-12.5 32.8 0 45.3l160 160c12.5 12.5 32.8 12.5 45.3 0s12.5-32.8 0-45.3L109.3 256 246.6 118.6c12.5-12.5 12.5-32.8 0-45.3s-32.8-12.5-45.3 0l-160 160zm352-160l-160 160c-12.5 12.5-12.5 32.8 0 45.3l160 160c12.5 12.5 32.8 12.5 45.3 0s12.5-32.8 0-45.3L301.3 256 438.6 118.6c12.5-12.5 12.5-32.8 0-45.3s-32.8-12.5-45.3 0z\"></path></svg>";

    /// <summary>
    /// Read once, in OnInitializedAsync; Get(null) returns the default unnamed options instance.
    /// </summary>
    [Inject] IOptionsSnapshot<NoteClientAppConfiguration> NoteClientAppConfigurationSnapshot { get; set; }

    [Inject] IErrorLogger ErrorLogger { get; set; }
    [Inject] NavigationManager NavigationManager { get; set; }
    [Inject] INotableThingUIQueries NotableThingQueries { get; set; }

    //crumbs:
    NoteThingViewModel[] _things = [];

    //state:
    bool _addNotableThingVisible;
    /// <summary>
    /// When null or empty, no alert is rendered; otherwise it holds the message of the exception
    /// thrown while loading.
    /// </summary>
    string _errorMessage;

    //config:
    NoteClientAppConfiguration _configuration;
    /// <summary>
    /// Re-filtered on every access, so BuildRenderTree enumerates _things twice: once for Any and
    /// once for the loop.
    /// </summary>
    IEnumerable<NoteThingViewModel> SiteThings => _things.Where(q => q.NotableThingType == NotableThingTypes.Site);

    IEnumerable<NoteThingViewModel> AssetThings => _things.Where(q => q.NotableThingType == NotableThingTypes.Asset);

    /// <summary>
    /// Used for the query and for every navigation URL. Data loads only in OnInitializedAsync, so a
    /// later change to this parameter alters the URLs but not the loaded lists.
    /// </summary>
    [Parameter]
    public string TenantCode { get; set; }

    /// <summary>
    /// Sequence numbers are fixed per source position so the diffing algorithm can match frames
    /// between renders. The first render can happen while the query is still awaited; _things is
    /// then empty and both columns show their placeholders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // This flex container holds the alert and both columns; it closes just before the footer.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex");

        if (!string.IsNullOrEmpty(_errorMessage))
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "alert alert-danger");
            builder.AddContent(4, _errorMessage);
            builder.CloseElement();
        }

        //sites:
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "carpet");
        builder.AddAttribute(7, "style", "width:300px");
        builder.AddMarkupContent(8, "<h5 class=\"carpet-header\">Sites</h5>");
        if (SiteThings.Any())
        {
            builder.OpenElement(9, "ul");
            builder.AddAttribute(10, "style", "width:300px");
            // Ordered by Title with the default string comparer.
            foreach (var site in SiteThings.OrderBy(x => x.Title))
            {
                builder.OpenElement(11, "li");
                RenderThingLink(builder, site);
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(12, "<div class=\"px-2 pt-1\" style=\"font-style: italic;\">No Sites Yet</div>");
        }
        builder.CloseElement();

        //assets:
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "carpet mx-3");
        builder.AddAttribute(15, "style", "width:300px");
        builder.AddMarkupContent(16, "<h5 class=\"carpet-header\">Assets</h5>");
        if (AssetThings.Any())
        {
            builder.OpenElement(17, "ul");
            builder.AddAttribute(18, "style", "width:300px");
            foreach (var thing in AssetThings.OrderBy(x => x.Title))
            {
                builder.OpenElement(19, "li");
                builder.AddAttribute(20, "class", "d-flex justify-content-between");
                RenderThingLink(builder, thing);
                // A newline between the link and the button, matching the whitespace Razor markup
                // would emit.
                builder.AddMarkupContent(21, "\n");
                builder.OpenElement(22, "button");
                // The lambda captures the foreach variable, which is fresh per iteration, so each
                // button navigates with its own FriendlyID.
                builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToTicketsClicked(thing.FriendlyID)));
                builder.AddAttribute(24, "class", "btn btn-primary justify-right align-right mx-2");
                builder.AddAttribute(25, "style", "height:40px; font-size:smaller; text-align:right");
                builder.AddContent(26, "Tickets");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(27, "<div class=\"px-2 pt-1\" style=\"font-style: italic;\">No Assets Yet</div>");
        }
        builder.CloseElement();
        builder.CloseElement();

        //footer:
        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "id", "buttonFooter");
        builder.AddAttribute(30, "class", "d-flex justify-content-between mt-3");

        builder.OpenElement(31, "button");
        builder.AddAttribute(32, "type", "button");
        builder.AddAttribute(33, "class", "btn btn-outline-primary");
        // Back always returns to the application root, whatever the tenant.
        builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigationManager.NavigateTo("/")));
        builder.AddMarkupContent(35, BackIconMarkup + "\n");
        builder.AddMarkupContent(36, "<span class=\"ms-1\">Back</span>");
        builder.CloseElement();
        builder.AddMarkupContent(37, "\n");

        builder.OpenElement(38, "span");
        builder.OpenElement(39, "button");
        builder.AddAttribute(40, "type", "button");
        builder.AddAttribute(41, "class", "btn btn-outline-primary add-icon");
        builder.AddAttribute(42, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddNewThingClicked));
        builder.AddMarkupContent(43, "\n            Add New Thing\n        ");
        builder.CloseElement();
        builder.AddMarkupContent(44, "\n");
        builder.OpenElement(45, "button");
        builder.AddAttribute(46, "type", "button");
        builder.AddAttribute(47, "class", "btn btn-outline-primary add-icon");
        builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddNewGroupClicked));
        builder.AddMarkupContent(49, "\n            Add New Group\n        ");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(50, "\n");

        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "pt-2");
        // BuildDate is added with no parameters.
        builder.OpenComponent<BuildDate>(53);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// OpenRegion gives the link its own sequence-number space, so the numbers 0–7 inside it cannot
    /// clash with the caller's numbers. That is what lets both the site loop and the asset loop
    /// call it.
    /// </summary>
    void RenderThingLink(RenderTreeBuilder builder, NoteThingViewModel thing)
    {
        builder.OpenRegion(100);
        builder.OpenElement(0, "a");
        builder.AddAttribute(1, "href", thing.GetPageURL());
        builder.OpenElement(2, "span");
        builder.AddContent(3, thing.Title);
        builder.CloseElement();
        // Puts the updated time on its own line under the title.
        builder.AddMarkupContent(4, "\n<br>\n");
        builder.OpenElement(5, "span");
        builder.AddAttribute(6, "class", "font-size12");
        builder.AddContent(7, FormatUpdated(thing));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// A null DateUpdated becomes default(DateTime) and is still formatted. The format gives an
    /// abbreviated weekday, month/day/two-digit year without leading zeros, and 12-hour time with
    /// AM/PM. It depends on _configuration, which is only set in OnInitializedAsync before any
    /// things exist to render.
    /// </summary>
    string FormatUpdated(NoteThingViewModel thing)
    {
        return thing.DateUpdated.GetValueOrDefault()
            .ToUsersLocalTime(_configuration.TimeZoneName)
            .ToString("ddd M/d/yy, h:mm tt");
    }

    /// <summary>
    /// The configuration is read before the query, so the time zone is present by the time any
    /// thing is rendered.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            _errorMessage = null;
            _configuration = NoteClientAppConfigurationSnapshot.Get(null);
            // Filters on the field "OwnedBy" equal to "admin" for this tenant.
            _things = await NotableThingQueries.GetByFieldValue(TenantCode, "OwnedBy", "admin");
        }
        catch (Exception ex)
        {
            // On failure _things keeps its previous value, initially the empty array, so the lists
            // render their placeholders beside the alert.
            ErrorLogger.AddToErrorLog(ex, B3.Common.Logging.LogMetaData.Create(TenantCode));
            _errorMessage = ex.Message;
        }
    }

    void AddNewThingClicked()
    {
        // TenantCode is interpolated into the path as is.
        string url = $"/app/{TenantCode}/AddNewNotableThing";
        NavigationManager.NavigateTo(url);
    }

    void AddNewGroupClicked()
    {
        string url = $"/app/{TenantCode}/AddGroup";
        NavigationManager.NavigateTo(url);
    }

    void GoToTicketsClicked(string thingFriendlyID)
    {
        // The asset's FriendlyID becomes the last path segment as is.
        string url = $"/app/{TenantCode}/TicketsFor/{thingFriendlyID}";
        NavigationManager.NavigateTo(url);
    }
}
