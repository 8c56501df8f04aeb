#region

using System;

#endregion

namespace GALVETIX.API.Core.Model;

/// <summary>
/// Carries only the identifier of the entity to link to a group.
/// </summary>
public sealed class LinkGroupChildEntityRequest
{
    public Guid LinkableEntityID { get; set; }
}
