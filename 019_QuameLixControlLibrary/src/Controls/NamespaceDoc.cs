// QuameLix.ControlLibrary.Controls: imported by Vimeo's Auth (006), which uses nothing from it. A
// namespace only reaches the assembly's metadata through a type, so it holds this empty one.
namespace QuameLix.ControlLibrary.Controls
{
    internal static class NamespaceDoc
    {
    }
}
