// QuameLix.CommonUtils.Json: imported by Facebook Live (017), which uses nothing from it. A namespace only reaches
// the assembly's metadata through a type, so it holds this empty one.
namespace QuameLix.CommonUtils.Json
{
    internal static class NamespaceDoc
    {
    }
}
