// ChannelProps imports this namespace and uses nothing from it.
namespace BriviRa.Quamelix.AddinFramework.OAuthUtils
{
}
