// QuameLix.ControlLibrary.OAuth.XML: imported by the framework's ChannelPropsForm1 (014), which uses
// nothing from it. A namespace only reaches the assembly's metadata through a type, so it holds this
// empty one.
namespace QuameLix.ControlLibrary.OAuth.XML
{
    internal static class NamespaceDoc
    {
    }
}
