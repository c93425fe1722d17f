/*
 * Runs an admin-only page that starts a background job driving CryptoToolProcess and lets the
 * browser poll that job's state through a static web method. The page and the web method share no
 * fields; both find the job through JobManager by the constant job name. RunButtonClick wires the
 * process events into the job status so that message 0 always holds the newest description, and
 * GetProgress turns that status into a Progress. Page_Load checks access, decides whether progress
 * is shown, and fills the connection string names on the first load.
 */
using System;
using System.Globalization;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Sitecore.Exceptions;
using Sitecore.Jobs;
using Sitecore.CymeVex.Infrastructure;
using Sitecore.CymeVex.Infrastructure.Extensions;
using Sitecore.CymeVex.Infrastructure.Scalability;
using Sitecore.CymeVex.Maintenance.Client.Model;

namespace Sitecore.CymeVex.Maintenance.Client.Admin
{
    public class CymeVexCryptoTool : Page
    {
        /// <summary>
        /// Key under which the job is registered; Page_Load and GetProgress look the running job up
        /// by this name.
        /// </summary>
        private const string JobName = "CymeVex Crypto Tool";

        protected Literal CryptoKeysConnectionStringName;
        protected Literal CryptoKeysExpiredConnectionStringName;
        protected HtmlGenericControl progressContainer;
        protected Button RunButton;

        /// <summary>
        /// True while a job with this name is unfinished, or on any postback, and then it shows the
        /// progress container and disables the Run button.
        /// </summary>
        protected bool TrackProgress { get; set; }

        [WebMethod]
        public static Progress GetProgress()
        {
            // A static web method does not run Page_Load, so the administrator check is repeated
            // here.
            if(Sitecore.Context.User == null || !Sitecore.Context.User.IsAdministrator)
            {
                throw new AccessDeniedException();
            }

            Job tJob = JobManager.GetJob(JobName);
            // Null tells the caller that no job with this name is known.
            if(tJob == null) return null;
            // Failure is checked before the Total test, so a job that fails before its first
            // report still yields a Progress with JobFailed set.
            if(tJob.Status.Failed)
            {
                return new Progress(tJob.Status.Messages[0], tJob.Status.Total, tJob.Status.Processed, true);
            }
            // Total stays at zero or below until the process makes its first report, so no
            // progress is returned before then.
            if(tJob.Status.Total <= 0) return null;
            return new Progress(tJob.Status.Messages[0], tJob.Status.Total, tJob.Status.Processed);
        }
      
        protected void Page_Load(object sender, EventArgs e)
        {
            if(Sitecore.Context.User == null || !Sitecore.Context.User.IsAdministrator)
            {
                // Without a site context there is no login page to send the user to, so access is
                // denied outright.
                if(Sitecore.Context.Site == null)
                {
                    throw new AccessDeniedException();
                }
                else
                {
                    // The current URL is encoded into returnUrl so the login page can bring the
                    // user back here.
                    string tLoginPage = string.Format(CultureInfo.InvariantCulture, "{0}?returnUrl={1}", Sitecore.Context.Site.LoginPage, Server.UrlEncode(Request.Url.ToString()));

                    Response.Redirect(tLoginPage, true);
                    HttpContext.Current.ApplicationInstance.CompleteRequest();
                    return;
                }
            }

            Job tJob = JobManager.GetJob(JobName);
            // Page_Load runs before RunButtonClick, so on the postback that starts the job it is
            // not yet registered; IsPostBack makes that response show progress anyway.
            TrackProgress = (tJob != null && !tJob.IsDone) || IsPostBack;
            progressContainer.Visible = TrackProgress;
            RunButton.Enabled = !TrackProgress;

            if(!Page.IsPostBack)
            {
                var tEnvironmentSetup = ExecutingContext.Current.IoC.Get<IEnvironmentSetup>(true);
                CryptoKeysConnectionStringName.Text = tEnvironmentSetup.CymeVexCryptoKeysConnectionStringName;
                CryptoKeysExpiredConnectionStringName.Text = tEnvironmentSetup.CymeVexCryptoKeysExpiredConnectionStringName;
            }
        }

        protected void RunButtonClick(object sender, EventArgs e)
        {
            var tCryptoToolProcess = new CryptoToolProcess();
            // The job calls the process's Run method by name on its own thread, with security
            // checks turned off.
            var tJobOptions = new JobOptions(JobName, "Migration", "shell", tCryptoToolProcess, "Run")
            {
                EnableSecurity = false,
                WriteToLog = true,
            };
            var tJob = new Job(tJobOptions);
            tCryptoToolProcess.OnProgressChanged += reportedProgress =>
            {
                // Messages is trimmed to one entry with the newest description at index 0, which
                // is the entry GetProgress reads.
                tJob.Status.Messages.Insert(0, reportedProgress.Description);
                while (tJob.Status.Messages.Count > 1) tJob.Status.Messages.RemoveAt(1);
                tJob.Status.Processed = reportedProgress.Current;
                tJob.Status.Total = reportedProgress.Total;
            };
            tCryptoToolProcess.OnFatalError += () =>
            {
                tJob.Status.Messages.Insert(0, "Failed.");
                while (tJob.Status.Messages.Count > 1) tJob.Status.Messages.RemoveAt(1);
                // Processed and Total keep their last reported values, so a failed job reports how
                // far it got.
                tJob.Status.Failed = true;
            };
            JobManager.Start(tJob);
        }
    }
}
