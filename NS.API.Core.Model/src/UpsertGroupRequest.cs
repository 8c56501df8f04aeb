/*
 * Group request payload: GUID identifier, creator, friendly ID and an optional, nullable parent
 * group GUID.
 */
#region

using System;

#endregion

namespace NS.API.Core.Model;

public sealed class UpsertGroupRequest
{
    public Guid _id { get; set; }
    public string CreatedBy { get; set; }
    public string FriendlyID { get; set; }
    public Guid? ParentGroupID { get; set; }
}
