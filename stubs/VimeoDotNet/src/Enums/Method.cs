// Part of the VimeoDotNet replacement (stubs/VimeoDotNet): the HTTP methods that its requests use.
namespace VimeoDotNet.Enums
{
    public enum Method
    {
        GET,
        POST,
        PATCH,
        PUT,
        DELETE,
    }
}
