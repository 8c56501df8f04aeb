/*
 * Request body holding the GUID of one linkable entity.
 */
#region

using System;

#endregion

namespace NS.API.Core.Model;

public sealed class LinkGroupChildEntityRequest
{
    public Guid LinkableEntityID { get; set; }
}
