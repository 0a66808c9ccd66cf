namespace BriviRa.Quamelix.AddIn
{
    /// <summary>
    /// Shared by the client configuration request and the response's meta, so both carry the same
    /// schema version and service name.
    /// </summary>
    public interface IOAuthTwitchMetaDescription
    {
        string schema_version { get; set; }
        string service { get; set; }
    }
}
