namespace NS.Core.Commands;

public sealed class UpsertGroupRequest
{
    //In order to give EventSource stream ids up front to clients
    public Guid _id { get; set; }
    public string CreatedBy { get; set; }
    public string FriendlyID { get; set; }

    //parent group id
    public Guid? ParentGroupID { get; set; }
}
