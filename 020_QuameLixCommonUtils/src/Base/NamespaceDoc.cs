// QuameLix.CommonUtils.Base: imported by the helper (009), which uses nothing from it. A namespace
// only reaches the assembly's metadata through a type, so it holds this empty one.
namespace QuameLix.CommonUtils.Base
{
    internal static class NamespaceDoc
    {
    }
}
