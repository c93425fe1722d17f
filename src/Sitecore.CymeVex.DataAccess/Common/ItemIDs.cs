/*
 * Holds one fixed Sitecore item ID, parsed once when the class is first used.
 */
using Sitecore.Data;

namespace Sitecore.CymeVex.DataAccess.Common
{
    public static class ItemIDs
    {
        public static readonly ID KomfoClientsRoot = ID.Parse("{5FA89C28-2AE0-45F0-9C65-9FDB2E10CF50}");
    }
}
