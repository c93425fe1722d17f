/*
 * Exposes a Web API for creating, reading and deleting custom audiences and for controlling their
 * synchronization, plus three lookup lists read from the core database. Each action that takes an
 * id loads the audience through CustomAudienceManager inside a SecurityDisabler and answers 404
 * when the result is empty. Only then does it call the manager. Read actions fetch the campaign
 * definition and the contact list once and pass both to helpers that build the campaign, contact
 * list, status and allowed-action models. Creation checks the update frequency against a
 * configured minimum and stores it as a TimeSpan of frequency times period minutes, which
 * GetCustomAudienceModel later splits back into a count and a unit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Sitecore.Abstractions;
using Sitecore.Data;
using Sitecore.Data.Fields;
using Sitecore.Data.Items;
using Sitecore.ExperienceAnalytics.Client;
using Sitecore.CymeVex.Client.Common;
using Sitecore.CymeVex.Client.Filters;
using Sitecore.CymeVex.Client.Model;
using Sitecore.CymeVex.Client.Pages.CustomAudience.Models;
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
using Sitecore.Marketing.Taxonomy;
using Sitecore.Marketing.Taxonomy.Model;
using Sitecore.Marketing.Taxonomy.Model.Channel;
using Sitecore.SecurityModel;
using Sitecore.Web.Http.Filters;

namespace Sitecore.CymeVex.Client.Pages.CustomAudience.Controllers
{
  /// <summary>
  /// These attributes sit on the class, so they apply to every action below, including the GET
  /// lookups.
  /// </summary>
  [SitecoreAuthorize(Roles = @"sitecore\CymeVex Editors", AdminsOnly = false)]
  [ValidateHttpAntiForgeryToken]
  [LogExceptions]
  public class CymeVexCustomAudienceController : ApiController
  {
    /// <summary>
    /// Root items in the core database; GetItems turns their children into the lookup lists
    /// returned by the three GET actions below.
    /// </summary>
    private static readonly ID UpdateFrequencyPeriodsRootItemID = ID.Parse("{1D492891-728B-4BD7-BDBD-C7A9878DC011}");
    private static readonly ID CommonMessagesRootItemID = ID.Parse("{44CC33C0-5088-49F0-B785-0FCE587C5C1D}");
    private static readonly ID ValidationMessagesRootItemID = ID.Parse("{9CDC1AC9-D0E4-4F0E-890C-13CD5D574131}");

    /// <summary>
    /// Resolves every dependency from the ExecutingContext container. The contact list manager is
    /// created by name and cast, so a registration of any other type throws InvalidCastException
    /// when the controller is built.
    /// </summary>
    public CymeVexCustomAudienceController()
        : this(ExecutingContext.Current.IoC.Get<IKomfoClientManager>(true), ExecutingContext.Current.IoC.Get<ICustomAudienceManager>(true), (ListManager<ContactList, ContactData>)ExecutingContext.Current.IoC.CreateObject("contactListManager", true), DefinitionManagerFactory.Default.GetDefinitionManager<ICampaignActivityDefinition>(), new UiTranslate(new TranslateWrapper()))
    {
    }

    /// <summary>
    /// Receives every dependency directly; the parameterless constructor delegates here.
    /// </summary>
    public CymeVexCustomAudienceController(IKomfoClientManager komfoClientManager, ICustomAudienceManager customAudienceManager, ListManager<ContactList, ContactData> listManager, IDefinitionManager<ICampaignActivityDefinition> campaignDefinitionManager, IUiTranslate uiTranslate)
    {
      KomfoClientManager = komfoClientManager;
      CustomAudienceManager = customAudienceManager;
      ListManager = listManager;
      CampaignDefinitionManager = campaignDefinitionManager;
      UiTranslate = uiTranslate;
    }

    protected IDefinitionManager<ICampaignActivityDefinition> CampaignDefinitionManager { get; private set; }
    protected ListManager<ContactList, ContactData> ListManager { get; private set; }
    protected IUiTranslate UiTranslate { get; private set; }
    protected ICustomAudienceManager CustomAudienceManager { get; private set; }
    protected IKomfoClientManager KomfoClientManager { get; private set; }

    [HttpGet]
    public DataResponse<IEnumerable<UiItemModel>> UpdateFrequencyPeriods()
    {
      // GetItems returns null when the core database or the root item is missing. The action then
      // returns null instead of a wrapped empty list.
      var items = GetItems(UpdateFrequencyPeriodsRootItemID);
      return items == null ? null : new DataResponse<IEnumerable<UiItemModel>>(items);
    }

    [HttpGet]
    public DataResponse<IEnumerable<UiItemModel>> CommonMessages()
    {
      var items = GetItems(CommonMessagesRootItemID);
      return items == null ? null : new DataResponse<IEnumerable<UiItemModel>>(items);
    }

    [HttpGet]
    public DataResponse<IEnumerable<UiItemModel>> ValidationMessages()
    {
      var items = GetItems(ValidationMessagesRootItemID);
      return items == null ? null : new DataResponse<IEnumerable<UiItemModel>>(items);
    }

    [HttpPost]
    [ApplyShellContext]
    public DataResponse<object> Index([FromBody] CustomAudienceModel customAudienceModel)
    {
      // These frequency checks run only when annotation validation has already passed and the
      // frequency is enabled. A disabled frequency leaves both fields unchecked.
      if (ModelState.IsValid && customAudienceModel.UpdateFrequencyEnabled)
      {
        if (customAudienceModel.UpdateFrequency == null)
          ModelState.AddModelError("customAudienceModel.UpdateFrequency", new ValidationException("The UpdateFrequency property is required."));
        if (customAudienceModel.UpdateFrequencyPeriod == null)
          ModelState.AddModelError("customAudienceModel.UpdateFrequencyPeriod", new ValidationException("The UpdateFrequencyPeriod property is required."));
        // UpdateFrequency times UpdateFrequencyPeriod gives minutes. For example, 2 with period 60
        // is 120 minutes and passes a minimum of 30, while 10 with period 1 is 10 minutes and
        // fails.
        if (customAudienceModel.UpdateFrequency != null && customAudienceModel.UpdateFrequencyPeriod != null)
        {
          // The minimum is read from configuration on each request, so a changed setting applies
          // without rebuilding the controller.
          var customAudienceSyncMinUpdateFrequencyMinutes = ExecutingContext.Current.Configuration.Get<SettingsConfiguration>().CustomAudienceSyncMinUpdateFrequencyMinutes;
          if (TimeSpan.FromMinutes(customAudienceModel.UpdateFrequency.Value * customAudienceModel.UpdateFrequencyPeriod.Value).TotalMinutes < customAudienceSyncMinUpdateFrequencyMinutes)
            ModelState.AddModelError("customAudienceModel.UpdateFrequency", new ValidationException(String.Format(CultureInfo.InvariantCulture, "Minimum update frequency is {0} minutes. Please select a higher frequency.", customAudienceSyncMinUpdateFrequencyMinutes)));
        }
      }
      // Errors from annotations and from the checks above end up here together; the whole
      // ModelState is sent back as the 400 body.
      if (!ModelState.IsValid)
        throw new HttpResponseException(Request.CreateErrorResponse(HttpStatusCode.BadRequest, ModelState));
      // FieldsToBeMatched arrives as a number and is cast to the CustomAudienceSyncFields enum.
      // GetCustomAudienceModel casts it back to byte.
      var customAudience = new Domain.Model.CustomAudience
      {
        Name = customAudienceModel.Name,
        Description = customAudienceModel.Description,
        KomfoClientId = customAudienceModel.KomfoClientId,
        ContactListId = customAudienceModel.ContactListId,
        CampaignId = customAudienceModel.CampaignId,
        FieldsToBeMatched = (CustomAudienceSyncFields)customAudienceModel.FieldsToBeMatched
      };
      // When the frequency is disabled, UpdateFrequency is not set here. GetCustomAudienceModel
      // reads TimeSpan.Zero as disabled.
      if (customAudienceModel.UpdateFrequencyEnabled)
        customAudience.UpdateFrequency = TimeSpan.FromMinutes(customAudienceModel.UpdateFrequency.Value * customAudienceModel.UpdateFrequencyPeriod.Value);
      // The response at the next step carries whatever Id the object holds after
      // CreateCustomAudience returns.
      using (new SecurityDisabler())
        CustomAudienceManager.CreateCustomAudience(customAudience);
      return new DataResponse<object>(new { id = customAudience.Id });
    }

    [HttpGet]
    [ApplyShellContext]
    public DataResponse<CustomAudienceSummaryModel> Index(Guid customAudienceId)
    {
      using (new SecurityDisabler())
      {
        var customAudience = CustomAudienceManager.GetCustomAudience(customAudienceId);
        // The return type is a data response, so the 404 is raised as an HttpResponseException
        // rather than returned.
        if (customAudience.IsEmpty)
          throw new HttpResponseException(HttpStatusCode.NotFound);
        return GetCustomAudienceSummaryModel(customAudience);
      }
    }

    [HttpGet]
    [ApplyShellContext]
    public DataResponse<StatusModel> Status(Guid customAudienceId)
    {
      using (new SecurityDisabler())
      {
        // Uses the same lookup and 404 rule as the GET Index, but builds only the status part of
        // the summary.
        var customAudience = CustomAudienceManager.GetCustomAudience(customAudienceId);
        if (customAudience.IsEmpty)
          throw new HttpResponseException(HttpStatusCode.NotFound);
        return GetStatusModel(customAudience);
      }
    }

    [HttpDelete]
    [ApplyShellContext]
    public HttpResponseMessage Delete(Guid customAudienceId)
    {
      using (new SecurityDisabler())
      {
        var customAudience = CustomAudienceManager.GetCustomAudience(customAudienceId);
        // Unlike the GET actions, the message-returning actions answer 404 directly.
        if (customAudience.IsEmpty)
          return new HttpResponseMessage(HttpStatusCode.NotFound);
        // An InvalidOperationException from the manager is answered with 403. Any other exception
        // is logged with the audience id and answered with 500. The actions below follow the same
        // pattern.
        try
        {
          CustomAudienceManager.DeleteCustomAudience(customAudienceId);
          return new HttpResponseMessage(HttpStatusCode.OK);
        }
        catch (InvalidOperationException)
        {
          return new HttpResponseMessage(HttpStatusCode.Forbidden);
        }
        catch (Exception ex)
        {
          ExecutingContext.Current.Log.LogMessage(String.Format(CultureInfo.InvariantCulture, "Cannot delete custom audience {0}", customAudienceId), LogLevel.Error, this, ex);
          return new HttpResponseMessage(HttpStatusCode.InternalServerError);
        }
      }
    }

    #region CustomAudienceDeleteActions

    /// <summary>
    /// Cancels a pending deletion. It uses the same lookup, 404, 403 and 500 handling as Delete.
    /// </summary>
    [HttpPut]
    [ApplyShellContext]
    public HttpResponseMessage CancelDelete(Guid customAudienceId)
    {
      using (new SecurityDisabler())
      {
        var customAudience = CustomAudienceManager.GetCustomAudience(customAudienceId);
        if (customAudience.IsEmpty)
          return new HttpResponseMessage(HttpStatusCode.NotFound);
        try
        {
          CustomAudienceManager.CancelCustomAudienceDelete(customAudienceId);
          return new HttpResponseMessage(HttpStatusCode.OK);
        }
        catch (InvalidOperationException)
        {
          return new HttpResponseMessage(HttpStatusCode.Forbidden);
        }
        catch (Exception ex)
        {
          ExecutingContext.Current.Log.LogMessage(String.Format(CultureInfo.InvariantCulture, "Cannot cancel deletion of the custom audience {0}", customAudienceId), LogLevel.Error, this, ex);
          return new HttpResponseMessage(HttpStatusCode.InternalServerError);
        }
      }
    }

    #endregion

    #region CustomAudienceSyncActions

    /// <summary>
    /// Cancels synchronization, with the same handling as Delete.
    /// </summary>
    [HttpPut]
    [ApplyShellContext]
    public HttpResponseMessage CancelSync(Guid customAudienceId)
    {
      using (new SecurityDisabler())
      {
        var customAudience = CustomAudienceManager.GetCustomAudience(customAudienceId);
        if (customAudience.IsEmpty)
          return new HttpResponseMessage(HttpStatusCode.NotFound);
        try
        {
          CustomAudienceManager.CancelCustomAudienceSync(customAudienceId);
          return new HttpResponseMessage(HttpStatusCode.OK);
        }
        catch (InvalidOperationException)
        {
          return new HttpResponseMessage(HttpStatusCode.Forbidden);
        }
        catch (Exception ex)
        {
          ExecutingContext.Current.Log.LogMessage(String.Format(CultureInfo.InvariantCulture, "Cannot cancel sync of the custom audience {0}", customAudienceId), LogLevel.Error, this, ex);
          return new HttpResponseMessage(HttpStatusCode.InternalServerError);
        }
      }
    }

    /// <summary>
    /// Pauses synchronization, with the same handling as Delete. While paused, the status model
    /// shows the translated "Paused" text instead of a next update time.
    /// </summary>
    [HttpPut]
    [ApplyShellContext]
    public HttpResponseMessage PauseSync(Guid customAudienceId)
    {
      using (new SecurityDisabler())
      {
        var customAudience = CustomAudienceManager.GetCustomAudience(customAudienceId);
        if (customAudience.IsEmpty)
          return new HttpResponseMessage(HttpStatusCode.NotFound);
        try
        {
          CustomAudienceManager.PauseCustomAudienceSync(customAudienceId);
          return new HttpResponseMessage(HttpStatusCode.OK);
        }
        catch (InvalidOperationException)
        {
          return new HttpResponseMessage(HttpStatusCode.Forbidden);
        }
        catch (Exception ex)
        {
          ExecutingContext.Current.Log.LogMessage(String.Format(CultureInfo.InvariantCulture, "Cannot pause sync of the custom audience {0}", customAudienceId), LogLevel.Error, this, ex);
          return new HttpResponseMessage(HttpStatusCode.InternalServerError);
        }
      }
    }

    /// <summary>
    /// Resumes a paused synchronization, with the same handling as Delete.
    /// </summary>
    [HttpPut]
    [ApplyShellContext]
    public HttpResponseMessage ResumeSync(Guid customAudienceId)
    {
      using (new SecurityDisabler())
      {
        var customAudience = CustomAudienceManager.GetCustomAudience(customAudienceId);
        if (customAudience.IsEmpty)
          return new HttpResponseMessage(HttpStatusCode.NotFound);
        try
        {
          CustomAudienceManager.ResumeCustomAudienceSync(customAudienceId);
          return new HttpResponseMessage(HttpStatusCode.OK);
        }
        catch (InvalidOperationException)
        {
          return new HttpResponseMessage(HttpStatusCode.Forbidden);
        }
        catch (Exception ex)
        {
          ExecutingContext.Current.Log.LogMessage(String.Format(CultureInfo.InvariantCulture, "Cannot resume sync of the custom audience {0}", customAudienceId), LogLevel.Error, this, ex);
          return new HttpResponseMessage(HttpStatusCode.InternalServerError);
        }
      }
    }

    /// <summary>
    /// Asks the manager to push a synchronization, with the same handling as Delete.
    /// </summary>
    [HttpPut]
    [ApplyShellContext]
    public HttpResponseMessage PushSync(Guid customAudienceId)
    {
      using (new SecurityDisabler())
      {
        var customAudience = CustomAudienceManager.GetCustomAudience(customAudienceId);
        if (customAudience.IsEmpty)
          return new HttpResponseMessage(HttpStatusCode.NotFound);
        try
        {
          CustomAudienceManager.PushCustomAudienceSync(customAudienceId);
          return new HttpResponseMessage(HttpStatusCode.OK);
        }
        catch (InvalidOperationException)
        {
          return new HttpResponseMessage(HttpStatusCode.Forbidden);
        }
        catch (Exception ex)
        {
          ExecutingContext.Current.Log.LogMessage(String.Format(CultureInfo.InvariantCulture, "Cannot push sync of the custom audience {0}", customAudienceId), LogLevel.Error, this, ex);
          return new HttpResponseMessage(HttpStatusCode.InternalServerError);
        }
      }
    }

    #endregion

    #region GetItems

    /// <summary>
    /// Returns null when the core database or the root item cannot be found, and callers pass that
    /// null on. Otherwise it projects each child into a UiItemModel whose Fields are keyed by field
    /// ID string. Select is lazy, so the items are read when the response is enumerated during
    /// serialization, after the action has returned.
    /// </summary>
    protected IEnumerable<UiItemModel> GetItems(ID rootItemID)
    {
      var database = ExecutingContext.Current.IoC.GetDatabase("core");
      if (database == null)
        return null;
      var rootItem = database.GetItem(rootItemID);
      if (rootItem == null)
        return null;
      return rootItem.Children.Select(item => new UiItemModel 
      { 
        ID = item.ID.ToString(),
        Database = item.Database.Name,
        Version = item.Version.Number,
        Name = item.Name,
        DisplayName = item.DisplayName,
        TemplateId = item.TemplateID.ToString(),
        TemplateName = item.TemplateName,
        Fields = item.Fields.ToDictionary(x => x.ID.ToString(), x => new UiItemFieldModel { Name = x.Name, Value = x.Value })
      });
    }

    #endregion

    /// <summary>
    /// Looks up the campaign definition (in the "en" culture) and the contact list once, then
    /// shares both between the status, campaign and contact list builders.
    /// </summary>
    protected CustomAudienceSummaryModel GetCustomAudienceSummaryModel(Domain.Model.CustomAudience customAudience)
    {
      var campaignActivityDefinition = CampaignDefinitionManager.Get(new ID(customAudience.CampaignId), CultureInfo.GetCultureInfo("en"));
      // The list is found by the string form of a Sitecore ID built from the stored Guid.
      var contactList = ListManager.FindById(new ID(customAudience.ContactListId).ToString());
      return new CustomAudienceSummaryModel
      {
        CustomAudience = GetCustomAudienceModel(customAudience),
        Status = GetStatusModel(customAudience, contactList, campaignActivityDefinition),
        Campaign = GetCampaignModel(customAudience.CampaignId, campaignActivityDefinition),
        ContactList = GetContactListModel(customAudience.ContactListId, contactList)
      };
    }

    /// <summary>
    /// Used by the Status action, which has no definition or list yet, so this overload looks up
    /// both itself in the same way as GetCustomAudienceSummaryModel.
    /// </summary>
    protected StatusModel GetStatusModel(Domain.Model.CustomAudience customAudience)
    {
      return GetStatusModel(customAudience, ListManager.FindById(new ID(customAudience.ContactListId).ToString()), CampaignDefinitionManager.Get(new ID(customAudience.CampaignId), CultureInfo.GetCultureInfo("en")));
    }

    protected StatusModel GetStatusModel(Domain.Model.CustomAudience customAudience, ContactList contactList, ICampaignActivityDefinition campaignActivityDefinition)
    {
      // Posting and sync status are each fetched once here and feed both the status texts and the
      // enabled flags of the actions model.
      var customAudiencePostingStatus = CustomAudienceManager.GetPostingStatus(customAudience.Id);
      var customAudienceSyncStatus = CustomAudienceManager.GetSyncStatus(customAudience.Id);
      return new StatusModel
      {
        CampaignStatus = GetCampaignStatusModel(customAudience.CampaignId, campaignActivityDefinition),
        CustomAudienceStatus = GetCustomAudienceStatusModel(customAudiencePostingStatus, customAudienceSyncStatus, contactList),
        CustomAudienceActions = GetCustomAudienceActionsModel(customAudiencePostingStatus, customAudienceSyncStatus, campaignActivityDefinition)
      };
    }

    protected CustomAudienceStatusModel GetCustomAudienceStatusModel(CustomAudiencePostingStatus customAudiencePostingStatus, CustomAudienceSyncStatus customAudienceSyncStatus, ContactList contactList)
    {
      // PostingStatus and SyncStatus use nested initializers that assign into existing objects.
      // CustomAudienceStatusModel must therefore create those objects itself, or this throws
      // NullReferenceException.
      var customAudienceStatus = new CustomAudienceStatusModel
      {
        ContactListExists = contactList != null,
        PostingStatus =
        {
          PostingStatusText = UiTranslate.CustomAudiencePostingStatus(customAudiencePostingStatus),
          PostingState = customAudiencePostingStatus.PostingState,
          PostingProgress = customAudiencePostingStatus.PostingProgress,
          KomfoStatusCode = customAudiencePostingStatus.KomfoStatusCode
        },
        SyncStatus =
        {
          SyncStatusText = UiTranslate.CustomAudienceSyncStatus(customAudienceSyncStatus),
          SyncProgress = customAudienceSyncStatus.SyncProgress,
          PreviousUpdate = customAudienceSyncStatus.PreviousUpdate.HasValue ? customAudienceSyncStatus.PreviousUpdate.Value.ToServerTimeZone().ToIso() : null,
          ApproximateNextUpdate = customAudienceSyncStatus.SyncSchedule == CustomAudienceSyncSchedule.Paused ? UiTranslate.Translate.Text("Paused") : (customAudienceSyncStatus.ApproximateNextUpdate.HasValue ? customAudienceSyncStatus.ApproximateNextUpdate.Value.ToServerTimeZone().ToIso() : null),
          KomfoStatusCode = customAudienceSyncStatus.KomfoStatusCode,
          NumberOfFailures = customAudienceSyncStatus.NumberOfFailures,
          ApproximateSize = customAudienceSyncStatus.ApproximateSize
        }
      };
      // NumberOfContacts and ContactListLocked are set only when the list exists; otherwise they
      // keep the model's defaults while ContactListExists is false.
      if (contactList != null)
      {
        customAudienceStatus.NumberOfContacts = contactList.Recipients;
        customAudienceStatus.ContactListLocked = ListManager.IsLocked(contactList);
      }
      return customAudienceStatus;
    }

    protected CampaignStatusModel GetCampaignStatusModel(Guid campaignId, ICampaignActivityDefinition campaignActivityDefinition)
    {
      // A missing definition gives CampaignExists false and no dates.
      if (campaignActivityDefinition == null)
        return new CampaignStatusModel { CampaignExists = false };
      return new CampaignStatusModel
      {
        CampaignExists = true,
        StartDate = campaignActivityDefinition.StartDate.HasValue ? campaignActivityDefinition.StartDate.Value.ToServerTimeZone().ToIso() : null,
        EndDate = campaignActivityDefinition.EndDate.HasValue ? campaignActivityDefinition.EndDate.Value.ToServerTimeZone().ToIso() : null,
        CreatedDate = campaignActivityDefinition.CreatedDate.ToServerTimeZone().ToIso(),
        CreatedBy = campaignActivityDefinition.CreatedBy,
      };
    }

    /// <summary>
    /// Turns the stored TimeSpan back into the frequency and period pair that Index multiplies. It
    /// uses the largest unit that divides the minutes evenly. For example, 2880 minutes gives 2 ×
    /// 1440, 180 gives 3 × 60, and 90 gives 90 × 1.
    /// </summary>
    protected CustomAudienceModel GetCustomAudienceModel(Domain.Model.CustomAudience customAudience)
    {
      int? updateFrequency = null;
      int? updateFrequencyPeriod = null;
      var updateFrequencyEnabled = customAudience.UpdateFrequency != TimeSpan.Zero;
      if (updateFrequencyEnabled)
      {
        // The cast drops fractional minutes. A span of 90.5 minutes becomes 90 × 1.
        var updateFrequencyMinutes = (int)customAudience.UpdateFrequency.TotalMinutes;
        if (updateFrequencyMinutes % 1440 == 0)
        {
          updateFrequency = updateFrequencyMinutes / 1440;
          updateFrequencyPeriod = 1440;
        }
        else if (updateFrequencyMinutes % 60 == 0)
        {
          updateFrequency = updateFrequencyMinutes / 60;
          updateFrequencyPeriod = 60;
        }
        else
        {
          updateFrequency = updateFrequencyMinutes;
          updateFrequencyPeriod = 1;
        }
      }
      return new CustomAudienceModel
      {
        Name = customAudience.Name,
        Description = customAudience.Description,
        KomfoClientId = customAudience.KomfoClientId,
        ContactListId = customAudience.ContactListId,
        CampaignId = customAudience.CampaignId,
        UpdateFrequencyEnabled = updateFrequencyEnabled,
        UpdateFrequency = updateFrequency,
        UpdateFrequencyPeriod = updateFrequencyPeriod,
        FieldsToBeMatched = (byte)customAudience.FieldsToBeMatched
      };
    }

    protected ContactListModel GetContactListModel(Guid contactListId, ContactList contactList)
    {
      // When the list no longer exists, only the stored id is returned, so the client can still
      // show which list was referenced.
      if (contactList == null)
        return new ContactListModel { Id = contactListId };
      return new ContactListModel
      {
        Id = ID.Parse(contactList.Id).Guid,
        Name = contactList.Name,
        Recipients = contactList.Recipients,
        Owner = contactList.Owner,
        TypeName = UiTranslate.ContactListTypeName(contactList),
        Updated = contactList.Updated.ToServerTimeZone().ToIso()
      };
    }

    protected CampaignModel GetCampaignModel(Guid campaignId, ICampaignActivityDefinition campaignActivityDefinition)
    {
      // A missing definition gives a model holding only the stored campaign id.
      if (campaignActivityDefinition == null)
        return new CampaignModel { CampaignId = campaignId };
      var campaignModel = new CampaignModel
      {
        CampaignId = campaignActivityDefinition.Id.Guid,
        Name = campaignActivityDefinition.Name,
        StartDate = campaignActivityDefinition.StartDate.HasValue ? campaignActivityDefinition.StartDate.Value.ToServerTimeZone().ToIso() : null,
        EndDate = campaignActivityDefinition.EndDate.HasValue ? campaignActivityDefinition.EndDate.Value.ToServerTimeZone().ToIso() : null,
        Status = UiTranslate.CampaignStatus(campaignActivityDefinition, Sitecore.Context.Language)
      };
      // The URI is tried first as a channel and then as a channel group. Channel stays null when
      // neither lookup accepts it.
      if (campaignActivityDefinition.ChannelUri != null)
      {
        Channel channel;
        if (TryGetChannel(campaignActivityDefinition.ChannelUri, out channel))
          campaignModel.Channel = channel.Name;
        else
        {
          ChannelGroup channelGroup;
          if (TryGetChannelGroup(campaignActivityDefinition.ChannelUri, out channelGroup))
            campaignModel.Channel = channelGroup.Name;
          else
            campaignModel.Channel = null;
        }
      }
      // The group name is set only when the campaign group taxonomy returns a group for the URI;
      // otherwise Group keeps its default.
      if (campaignActivityDefinition.CampaignGroupUri != null)
      {
        var campaignGroupTaxonomyManager = TaxonomyManager.Provider.GetManager<CampaignGroupTaxonomyManager>();
        var campaignGroup = campaignGroupTaxonomyManager.GetCampaignGroup(campaignActivityDefinition.CampaignGroupUri, CultureInfo.InvariantCulture);
        if (campaignGroup != null)
          campaignModel.Group = campaignGroup.Name;
      }
      return campaignModel;
    }

    /// <summary>
    /// Copies only the id and name; komfoClient must not be null.
    /// </summary>
    protected KomfoClientModel GetKomfoClientModel(KomfoClient komfoClient)
    {
      return new KomfoClientModel
      {
        Id = komfoClient.Id,
        Name = komfoClient.Name
      };
    }

    /// <summary>
    /// Each IsEnabled comes from the manager's matching "Allowed" check, which gets the same
    /// posting and sync status used for the status texts. The nested initializers again require the
    /// model to create its sub-objects itself.
    /// </summary>
    protected CustomAudienceActionsModel GetCustomAudienceActionsModel(CustomAudiencePostingStatus postingStatus, CustomAudienceSyncStatus syncStatus, ICampaignActivityDefinition campaignActivityDefinition)
    {
      var actionsModel = new CustomAudienceActionsModel
      {
        CustomAudience =
        {
          Delete = { IsEnabled = CustomAudienceManager.DeleteCustomAudienceAllowed(postingStatus, syncStatus) },
          CancelDelete = { IsEnabled = CustomAudienceManager.CancelCustomAudienceDeleteAllowed(postingStatus) }
        },
        Synchronization =
        {
          Cancel = { IsEnabled = CustomAudienceManager.CancelCustomAudienceSyncAllowed(postingStatus, syncStatus) },
          Pause = { IsEnabled = CustomAudienceManager.PauseCustomAudienceSyncAllowed(postingStatus, syncStatus) },
          Push = { IsEnabled = CustomAudienceManager.PushCustomAudienceSyncAllowed(postingStatus, syncStatus) },
          Resume = { IsEnabled = CustomAudienceManager.ResumeCustomAudienceSyncAllowed(postingStatus, syncStatus) }
        }
      };
      // The Experience Analytics link is built only when the campaign definition exists; otherwise
      // that action keeps its default flag.
      if (campaignActivityDefinition != null)
      {
        actionsModel.CustomAudience.ExperienceAnalytics.IsEnabled = true;
        actionsModel.CustomAudience.ExperienceAnalytics.ExperienceAnalyticsCampaignReportUrl = new LinkBuilder().GetReportLink(campaignActivityDefinition);
      }
      return actionsModel;
    }

    /// <summary>
    /// Only InvalidTaxonUriException is turned into false with a null channel. Any other exception
    /// from the taxonomy manager propagates to the caller.
    /// </summary>
    protected bool TryGetChannel(TaxonUri channelUri, out Channel channel)
    {
      var channelTaxonomyManager = TaxonomyManager.Provider.GetManager<ChannelTaxonomyManager>();
      try
      {
        channel = channelTaxonomyManager.GetChannel(channelUri, CultureInfo.InvariantCulture);
        return true;
      }
      catch (InvalidTaxonUriException)
      {
        channel = null;
        return false;
      }
    }

    /// <summary>
    /// Same pattern as TryGetChannel, but for channel groups: InvalidTaxonUriException gives false
    /// and null, and other exceptions propagate.
    /// </summary>
    protected bool TryGetChannelGroup(TaxonUri channelGroupUri, out ChannelGroup channelGroup)
    {
      var channelTaxonomyManager = TaxonomyManager.Provider.GetManager<ChannelTaxonomyManager>();
      try
      {
        channelGroup = channelTaxonomyManager.GetChannelGroup(channelGroupUri, CultureInfo.InvariantCulture);
        return true;
      }
      catch (InvalidTaxonUriException)
      {
        channelGroup = null;
        return false;
      }
    }
  }
}
