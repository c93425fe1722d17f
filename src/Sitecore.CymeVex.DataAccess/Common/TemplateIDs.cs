/*
 * Names the Sitecore templates that the data-access code works with. Each GUID is parsed once at
 * type initialization and wrapped in TemplateID, so it can be passed where a template identity is
 * expected rather than a bare item or field ID.
 */
using Sitecore.Data;

namespace Sitecore.CymeVex.DataAccess.Common
{
    public static class TemplateIDs
    {
        public static readonly TemplateID KomfoClient = new TemplateID(ID.Parse("{B7CC149A-2A60-48E1-9943-6E7D66B39204}"));
        public static readonly TemplateID KomfoClientFolder = new TemplateID(ID.Parse("{C0D561F1-17E6-4F25-9C5D-4DE872E22132}"));
        public static readonly TemplateID CustomAudience = new TemplateID(ID.Parse("{4183CDAD-C852-420C-9634-ED02B6E9394D}"));
        public static readonly TemplateID CustomAudienceFolder = new TemplateID(ID.Parse("{6F8A42C4-AF40-4F15-BF00-62E94F3FCD24}"));
        /// <summary>
        /// The fields of this template and of the sync-status template are listed in the matching
        /// nested classes of TemplateFieldIDs.
        /// </summary>
        public static readonly TemplateID CustomAudiencePostingStatus = new TemplateID(ID.Parse("{670686A8-30F6-4BCA-8AA7-FCBDAE4292D9}"));
        public static readonly TemplateID CustomAudienceSyncStatus = new TemplateID(ID.Parse("{3086DE53-EC74-42D8-A0A5-3298C5B8990D}"));
        public static readonly TemplateID CustomAudienceSyncField = new TemplateID(ID.Parse("{22A27188-D797-40A8-B638-87312881ADA7}"));
        public static readonly TemplateID CustomAudienceSyncSchedule = new TemplateID(ID.Parse("{6117631C-ACE5-476A-8AA8-7ABC080B314E}"));
    }
}
