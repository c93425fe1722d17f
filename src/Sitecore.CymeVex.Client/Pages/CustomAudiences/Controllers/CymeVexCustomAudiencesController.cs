/*
 * Serves the custom audience list page. Its one paged endpoint returns audiences either sorted by
 * name or found by a name search, and adds to each one its client name, contact list details,
 * campaign report link and translated posting status. The parameterless constructor gathers its
 * dependencies from the IoC container and the definition manager factory, and creates a new
 * UiTranslate. Access requires the editors role or administrator rights plus an anti-forgery
 * token, and exceptions are logged and converted into error responses by the class filters.
 */
namespace Sitecore.CymeVex.Client.Pages.CustomAudiences.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Web.Http;

    using Sitecore.Abstractions;
    using Sitecore.Data;
    using Sitecore.ExperienceAnalytics.Client;
    using Sitecore.Globalization;
    using Sitecore.CymeVex.Client.Common;
    using Sitecore.CymeVex.Client.Filters;
    using Sitecore.CymeVex.Client.Model;
    using Sitecore.CymeVex.Client.Pages.CustomAudiences.Model;
    using Sitecore.CymeVex.Domain;
    using Sitecore.CymeVex.Domain.Model;
    using Sitecore.CymeVex.Infrastructure;
    using Sitecore.CymeVex.Infrastructure.Configuration.Model;
    using Sitecore.CymeVex.Infrastructure.Extensions;
    using Sitecore.CymeVex.Infrastructure.Logging;
    using Sitecore.ListManagement;
    using Sitecore.ListManagement.ContentSearch.Model;
    using Sitecore.Marketing.Definitions;
    using Sitecore.Marketing.Definitions.Campaigns;
    using Sitecore.SecurityModel;
    using Sitecore.Web.Http.Filters;

    [LogExceptions]
    [SitecoreAuthorize(Roles = @"sitecore\CymeVex Editors", AdminsOnly = false)]
    [ValidateHttpAntiForgeryToken]
    public class CymeVexCustomAudiencesController : ApiController
    {
        /// <summary>
        /// The contact list manager is created by its configured name and cast to the concrete
        /// ListManager type, so a configured object of any other type fails here with an
        /// InvalidCastException.
        /// </summary>
        public CymeVexCustomAudiencesController() 
            : this(
                ExecutingContext.Current.IoC.Get<ICustomAudienceManager>(), 
                ExecutingContext.Current.IoC.Get<IKomfoClientManager>(),
                (ListManager<ContactList, ContactData>)ExecutingContext.Current.IoC.CreateObject("contactListManager"),
                DefinitionManagerFactory.Default.GetDefinitionManager<ICampaignActivityDefinition>(), 
                new UiTranslate(new TranslateWrapper()))
        {
        }

        public CymeVexCustomAudiencesController(
            ICustomAudienceManager customAudienceManager,
            IKomfoClientManager komfoClientManager,
            ListManager<ContactList, ContactData> listManager,
            IDefinitionManager<ICampaignActivityDefinition> campaignDefinitionManager,
            IUiTranslate uiTranslate)
        {
            this.CustomAudienceManager = customAudienceManager;
            this.KomfoClientManager = komfoClientManager;
            this.ListManager = listManager;
            this.CampaignDefinitionManager = campaignDefinitionManager;
            this.UiTranslate = uiTranslate;
        }

        protected IUiTranslate UiTranslate { get; private set; }

        protected IKomfoClientManager KomfoClientManager { get; private set; }

        protected ICustomAudienceManager CustomAudienceManager { get; private set; }

        protected ListManager<ContactList, ContactData> ListManager { get; private set; }

        protected IDefinitionManager<ICampaignActivityDefinition> CampaignDefinitionManager { get; private set; }

        /// <summary>
        /// Gets custom audiences list.
        /// </summary>
        /// <param name="search">
        /// Provide if you want to use search by custom audience name. 
        /// </param>
        /// <param name="pageNumber">Default value is 0 (first page)</param>
        [HttpGet]
        [ApplyShellContext]
        public ListDataResponse<CustomAudienceModel> Index(string search = null, int pageNumber = 0)
        {
            // All lookups run with item security suspended, so lists, campaigns and clients are
            // read whatever the caller's own rights are.
            using (new SecurityDisabler())
            {
                // The page size is read from configuration on every request and is used by both
                // the plain listing and the search.
                var customAudiencesPerPage = ExecutingContext.Current.Configuration.Get<SettingsConfiguration>().CustomAudiencesListPageSize;

                List<CustomAudience> customAudiences;
                int totalCustomAudiences;
                // Without a search term, every audience is loaded, sorted and counted, and then
                // sliced in memory. With a page size of 20, pageNumber 2 skips 40 and returns
                // items 41 to 60.
                if (string.IsNullOrEmpty(search))
                {
                    customAudiences = 
                        this.CustomAudienceManager
                            .GetCustomAudiences()
                                .OrderBy(customAudience => customAudience.Name)
                                .ToList();
                        
                    totalCustomAudiences = customAudiences.Count;

                    customAudiences = customAudiences
                        .Skip(pageNumber * customAudiencesPerPage)
                        .Take(customAudiencesPerPage)
                        .ToList();
                }
                else
                {
                    // The search path lets the manager do the paging with a 1-based page number
                    // and get the total count, and the manager also decides the order of the
                    // results.
                    customAudiences = this.CustomAudienceManager
                        .SearchByName(search, pageNumber + 1, customAudiencesPerPage, out totalCustomAudiences)
                        .ToList();
                }

                var linkBuilder = new LinkBuilder();
                // These per-request caches are keyed by id, so audiences that share a client, list
                // or campaign trigger only one lookup each. Null results are cached as well, so a
                // missing list or campaign is looked up only once.
                var komfoClientDictionary = new Dictionary<Guid, string>();
                var contactListDictionary = new Dictionary<Guid, ContactList>();
                var campaignDictionary = new Dictionary<Guid, ICampaignActivityDefinition>();
                var customAudiencesModelList = new List<CustomAudienceModel>(customAudiences.Count);
                foreach (var customAudience in customAudiences)
                {
                    if (!komfoClientDictionary.ContainsKey(customAudience.KomfoClientId))
                    {
                        var komfoClient = this.KomfoClientManager.GetKomfoClient(customAudience.KomfoClientId);
                        // A client that cannot be found is stored as the translated word
                        // "Unavailable" rather than an empty name.
                        komfoClientDictionary.Add(customAudience.KomfoClientId, komfoClient.IsEmpty ? Translate.Text("Unavailable") : komfoClient.Name);
                    }

                    if (!contactListDictionary.ContainsKey(customAudience.ContactListId))
                    {
                        var contactList = this.ListManager.FindById(new ID(customAudience.ContactListId).ToString());
                        contactListDictionary.Add(customAudience.ContactListId, contactList);
                    }

                    if (!campaignDictionary.ContainsKey(customAudience.CampaignId))
                    {
                        // Campaign definitions are always fetched in the "en" culture, whatever
                        // the current UI language is.
                        var campaign = this.CampaignDefinitionManager.Get(new ID(customAudience.CampaignId), CultureInfo.GetCultureInfo("en"));
                        campaignDictionary.Add(customAudience.CampaignId, campaign);
                    }

                    // Posting and sync status are not cached, so each audience on the page costs
                    // two more manager calls.
                    var postingStatus = this.CustomAudienceManager.GetPostingStatus(customAudience.Id);
                    var syncStatus = this.CustomAudienceManager.GetSyncStatus(customAudience.Id);

                    var model = new CustomAudienceModel
                    {
                        Id = customAudience.Id, 
                        Name = customAudience.Name,
                        KomfoClient = komfoClientDictionary[customAudience.KomfoClientId],
                        ListName = contactListDictionary[customAudience.ContactListId] == null ? Translate.Text("Unavailable") : contactListDictionary[customAudience.ContactListId].Name,
                        NumberOfContacts = contactListDictionary[customAudience.ContactListId] == null ? (int?)null : contactListDictionary[customAudience.ContactListId].Recipients,
                        Status = this.UiTranslate.CustomAudiencePostingStatus(postingStatus),
                        ApproximateSize = syncStatus.IsEmpty ? null : syncStatus.ApproximateSize,
                        ExperienceAnalyticsCampaignReportUrl = campaignDictionary[customAudience.CampaignId] == null ? null : linkBuilder.GetReportLink(campaignDictionary[customAudience.CampaignId])
                    };

                    customAudiencesModelList.Add(model);
                }
                
                // pageNumber is 0-based here. With a page size of 20 and 45 audiences in total,
                // page 1 gives 40 < 45, so more data follows, while page 2 gives 60 < 45, which is
                // false.
                return new ListDataResponse<CustomAudienceModel>(
                    customAudiencesModelList,
                    ((pageNumber + 1) * customAudiencesPerPage) < totalCustomAudiences,
                    pageNumber);
            }
        }
    }
}
