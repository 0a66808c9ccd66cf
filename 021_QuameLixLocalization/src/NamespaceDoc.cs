// QuameLix.Localization: imported by the framework (014) and plug-ins, which use only its Localize
// namespace from it. A namespace only reaches the assembly's metadata through a type, so it holds
// this empty one.
namespace QuameLix.Localization
{
    internal static class NamespaceDoc
    {
    }
}
