// BriviRa.Quamelix.AddIn: imported by AutoSetup, which uses nothing from it (DailyMotion doesn't
// reference the custom output plug-in of that name). A namespace needs a type to exist, so it
// holds this empty one.
namespace BriviRa.Quamelix.AddIn
{
    internal static class NamespaceDoc
    {
    }
}
