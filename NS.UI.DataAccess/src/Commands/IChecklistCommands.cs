/*
 * Contract for upserting a checklist for a tenant.
 */
using NS.Core.Model;

namespace NS.UI.DataAccess.Commands;

    public interface IChecklistCommands
    {
        Task Upsert(string tenantCode, Checklist checklist);
    }
