// QuameLix.ControlLibrary.ExtensionMethods: imported by DailyMotion's settings form (007), which uses
// nothing from it. A namespace only reaches the assembly's metadata through a type, so it holds this
// empty one.
namespace QuameLix.ControlLibrary.ExtensionMethods
{
    internal static class NamespaceDoc
    {
    }
}
