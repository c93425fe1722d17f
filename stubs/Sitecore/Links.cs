// Stand-in for Sitecore CMS (Sitecore.Kernel): namespace Sitecore.Links (imported by the project, no member used).
namespace Sitecore.Links
{
    internal static class NamespaceMarker
    {
    }
}
