/*
 * Maps the fields of each data template to fixed Sitecore field IDs, grouped in one nested static
 * class per template so callers write TemplateFieldIDs.CustomAudience.Name and the like. Each
 * value is parsed from a GUID string when its nested class is first used and is then shared for
 * the life of the process. The values are static readonly rather than const because C# allows
 * const only for built-in value types and strings, not for a class such as ID.
 */
using Sitecore.Data;

namespace Sitecore.CymeVex.DataAccess.Common
{
    public static class TemplateFieldIDs
    {
        #region KomfoClient

        /// <summary>
        /// Field IDs for items built on the KomfoClient template listed in TemplateIDs.
        /// </summary>
        public static class KomfoClient
        {
            public static readonly ID Name = ID.Parse("{C2744394-5A7B-4D99-99CC-08D23B2C121B}");
            public static readonly ID EncryptedApplicationId = ID.Parse("{CF2EE686-254C-4125-BBDE-209E4D3DF2A6}");
            public static readonly ID EncryptedApplicationSecret = ID.Parse("{364A1216-2637-4654-B564-F8D1E0950EA4}");
            public static readonly ID CallsPerMinute = ID.Parse("{1968EA2E-BC2B-4A44-B43D-AAE379902355}");
            public static readonly ID EncryptedAccessToken = ID.Parse("{A4F0557B-4810-45A3-8D99-62C828E8ED4B}");
            public static readonly ID ExpiresIn = ID.Parse("{14D30C49-8721-4D57-9B73-FCF35A2E4E2B}");
            public static readonly ID RequestedDate = ID.Parse("{BCC4D010-4C37-4B26-B5CE-C6D1E8CF6D2E}");
        }

        #endregion KomfoClient

        #region CustomAudience

        /// <summary>
        /// Field IDs for items built on the CustomAudience template.
        /// </summary>
        public static class CustomAudience
        {
            public static readonly ID Name = ID.Parse("{A934A689-AECD-4178-93EE-8CB7A862520D}");
            public static readonly ID Description = ID.Parse("{34F733FB-1775-4D05-9298-A9F51AA71B52}");
            /// <summary>
            /// This is the ID of a field on the CustomAudience template, not the KomfoClient
            /// template ID in TemplateIDs; the two share a name but differ in both type (ID versus
            /// TemplateID) and value.
            /// </summary>
            public static readonly ID KomfoClient = ID.Parse("{FF506703-7B13-420E-853B-5A1736FB7046}");
            public static readonly ID Campaign = ID.Parse("{B914F6E4-3F52-44FC-976D-B59E80B3A286}");
            public static readonly ID ContactList = ID.Parse("{CD7380AC-AE80-4637-A789-0D00C9A943E6}");
            public static readonly ID UpdateFrequency = ID.Parse("{062FCAFF-16B0-4B35-BDC0-B3D8D27A47EC}");
            public static readonly ID Match = ID.Parse("{BF975827-71D2-4093-AB48-7D45C51D29FA}");
            public static readonly ID ExternalCustomAudienceId = ID.Parse("{A1315FA4-29B5-4E6B-A3BF-6336BE55037D}");
            public static readonly ID ExternalCampaignId = ID.Parse("{8BE9DEAB-5CF6-422B-90FA-CCB0E3BEC272}");
        }

        #endregion CustomAudience

        #region CustomAudiencePostingStatus

        public static class CustomAudiencePostingStatus
        {
            public static readonly ID PostingState = ID.Parse("{64EEC7A9-6864-435F-95FD-C20AA21E958A}");
            public static readonly ID PostingProgress = ID.Parse("{A2A0B7EE-9CF0-4588-9237-81645EAADC15}");
            public static readonly ID PostingTimeout = ID.Parse("{D9E3911E-C22E-4FBB-998D-B1A6767134BF}");
            public static readonly ID PostedDate = ID.Parse("{9EE6976C-F343-4AC1-B867-4F22F8CB93E4}");
            /// <summary>
            /// The sync-status class below has its own KomfoStatusCode with a different GUID, so
            /// code must pick the class that matches the item's template; using this one on a
            /// sync-status item would address a different field.
            /// </summary>
            public static readonly ID KomfoStatusCode = ID.Parse("{09CCCA8F-AB73-41B0-A129-87EB40E2ADC8}");
        }

        #endregion CustomAudiencePostingStatus

        #region CustomAudienceSyncStatus

        /// <summary>
        /// Field IDs for items built on the CustomAudienceSyncStatus template listed in
        /// TemplateIDs.
        /// </summary>
        public static class CustomAudienceSyncStatus
        {
            public static readonly ID SyncState = ID.Parse("{758586A6-33B3-4077-9C38-26ED8EED926F}");
            public static readonly ID SyncProgress = ID.Parse("{876332DF-F76E-4DF7-B959-4D7444F4A601}");
            public static readonly ID SyncTimeout = ID.Parse("{1F7E7316-069C-4B35-8A16-913AAEC5762D}");
            public static readonly ID PreviousUpdate = ID.Parse("{F051A457-1488-48A1-BDCA-DB5DA68B65B2}");
            public static readonly ID ApproximateNextUpdate = ID.Parse("{F0773D26-FB6B-4003-882A-EE9AE129B432}");
            public static readonly ID SyncSchedule = ID.Parse("{D34C5BE8-AF71-4325-AFE6-9D3320B0F721}");
            public static readonly ID ApproximateSize = ID.Parse("{18D36A63-6CA6-4D25-ADED-788DD31BC16D}");
            public static readonly ID InvalidEntries = ID.Parse("{8DECC504-972D-4782-AB5D-888A24432024}");
            public static readonly ID TotalEntries = ID.Parse("{D294FACC-6332-4905-AF3E-4F7C54706778}");
            public static readonly ID KomfoStatusCode = ID.Parse("{BBF8C6E6-9DBB-4421-A555-20BA16F54153}");
            public static readonly ID NumberOfFailures = ID.Parse("{7D6E08F4-3B8C-4427-918D-A035B0EC334D}");
        }

        #endregion CustomAudienceSyncStatus
}
}
