// BriviRa.Helpers: imported by Facebook Live (017), which uses nothing from it. A namespace only reaches
// the assembly's metadata through a type, so it holds this empty one.
namespace BriviRa.Helpers
{
    internal static class NamespaceDoc
    {
    }
}
