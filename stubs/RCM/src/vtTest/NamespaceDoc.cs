// Part of the RCM skinning stand-in (see ../cRCM.cs). vtTest.RCM is imported by the framework's
// ChannelPropsForm1 (014), which uses nothing from it; a namespace only reaches the assembly's
// metadata through a type, so it holds this empty one.
namespace vtTest.RCM
{
    internal static class NamespaceDoc
    {
    }
}
