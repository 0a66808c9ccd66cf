/*
 * Schema_version and service pair shared by request body and response metadata.
 */
namespace JalroFen
{
    public interface IConfigurationMetadata
    {
        string schema_version { get; set; }
        string service { get; set; }
    }
}
