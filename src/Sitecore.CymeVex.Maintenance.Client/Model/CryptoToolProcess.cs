/*
 * Re-encrypts Komfo client credentials and then empties two tables in the CymeVex database,
 * reporting each step through events. Run wraps the work so that any exception is logged and
 * surfaces only as OnFatalError. DoRun switches to the shell site, disables security and checks
 * the crypto key connection strings before either step runs. Client updates always come before the
 * database cleanup, and each step first reports a count of zero and then raises the count after
 * each unit of work.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Threading;
using Sitecore.CymeVex.Domain;
using Sitecore.CymeVex.Infrastructure;
using Sitecore.CymeVex.Infrastructure.Extensions;
using Sitecore.CymeVex.Infrastructure.Scalability;
using Sitecore.SecurityModel;
using Sitecore.Sites;


namespace Sitecore.CymeVex.Maintenance.Client.Model
{
    public class CryptoToolProcess
    {
        /// <summary>
        /// Each handler is copied to a local before the null check, so the check and the call use
        /// the same delegate.
        /// </summary>
        public event Action<Progress> OnProgressChanged;
        public event Action OnFatalError;

        public void Run()
        {
            try
            {
                DoRun();
            }
            catch(Exception tUnexpectedError)
            {
                ExecutingContext.Current.Log.LogMessage("Unexpected error has occurred.", Infrastructure.Logging.LogLevel.Error, this, tUnexpectedError);
                Action tFatalError = OnFatalError;
                // The exception is not rethrown, so the job ends normally and failure is visible
                // only through the handler.
                if(tFatalError != null) tFatalError();
            }
        }

        protected void DoRun()
        {
            using(new SiteContextSwitcher(SiteContext.GetSite("shell")))
            {
                using(new SecurityDisabler())
                {
                    var tEnvironmentSetup = ExecutingContext.Current.IoC.Get<IEnvironmentSetup>(true);
                    // If either name is empty or has no configured connection string, this throws
                    // before any client is touched, and Run turns that into a fatal error.
                    if(string.IsNullOrEmpty(tEnvironmentSetup.CymeVexCryptoKeysExpiredConnectionStringName) ||
                       string.IsNullOrEmpty(tEnvironmentSetup.CymeVexCryptoKeysConnectionStringName) ||
                       ConfigurationManager.ConnectionStrings[tEnvironmentSetup.CymeVexCryptoKeysExpiredConnectionStringName] == null ||
                       ConfigurationManager.ConnectionStrings[tEnvironmentSetup.CymeVexCryptoKeysConnectionStringName] == null)
                    {
                        throw new InvalidOperationException("The crypto keys connection strings are not setup properly.");
                    }

                    UpdateKomfoClientsCredentials();
                    CleanupCymeVexDatabase();
                }
            }
        }

        protected void UpdateKomfoClientsCredentials()
        {
            var tKomfoClientManager = ExecutingContext.Current.IoC.Get<IKomfoClientManager>(true);
            // The clients are loaded into a list up front, so their count can serve as the
            // progress Total.
            IList<Domain.Model.KomfoClient> tKomfoClients = tKomfoClientManager.GetKomfoClients().ToList();
            // With no clients this returns early, but DoRun still goes on to the database cleanup.
            if(tKomfoClients.Count == 0)
            {
                ExecutingContext.Current.Log.LogMessage("No Komfo Clients are found. The update is finished.", Infrastructure.Logging.LogLevel.Info, this);
                return;
            }

            long tUpdatedCounter = 0;
            Action<Progress> tReportProgress = OnProgressChanged;
            if(tReportProgress != null)
            {
                // This first report has a count of zero and a positive Total, so GetProgress
                // starts returning progress from here on.
                tReportProgress(new Progress("Re-encrypting Komfo Clients credentials.", tKomfoClients.Count, tUpdatedCounter));
            }

            Thread.Sleep(TimeSpan.FromSeconds(3));

            foreach(Domain.Model.KomfoClient tKomfoClient in tKomfoClients)
            {
                ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Processing the Komfo Client \"{0}\" ({1})", tKomfoClient.Name, tKomfoClient.Id), Infrastructure.Logging.LogLevel.Info, this);
                // With 4 clients the reports run 0/4, 1/4, 2/4, 3/4 and 4/4; an exception here
                // leaves earlier clients updated and skips the cleanup.
                tKomfoClientManager.UpdateKomfoClient(tKomfoClient);
                tUpdatedCounter++;
                tReportProgress = OnProgressChanged;
                if(tReportProgress != null)
                {
                    tReportProgress(new Progress("Re-encrypting Komfo Clients credentials.", tKomfoClients.Count, tUpdatedCounter));
                }
            }
        }

        private void CleanupCymeVexDatabase()
        {
            long tDiscardedEntries = 0;
            Action<Progress> tReportProgress = OnProgressChanged;
            if(tReportProgress != null)
            {
                // The cleanup counts as one unit, so it reports 0/1 and then 1/1.
                tReportProgress(new Progress("Cleaning the CymeVex database.", 1, tDiscardedEntries));
            }

            Thread.Sleep(TimeSpan.FromSeconds(2));

            var tEnvironmentSetup = ExecutingContext.Current.IoC.Get<IEnvironmentSetup>(true);
            // This uses the CymeVex database connection string, not the crypto key connection
            // strings checked in DoRun.
            string tDatabaseConnectionString = ConfigurationManager.ConnectionStrings[tEnvironmentSetup.CymeVexDatabaseConnectionStringName].ConnectionString;
            using(var tConnection = new SqlConnection(tDatabaseConnectionString))
            {
                SqlCommand tCommand = tConnection.CreateCommand();
                tCommand.CommandType = System.Data.CommandType.Text;
                // Both deletes are sent as one batch with a 300-second timeout.
                tCommand.CommandText = "delete from [dbo].[CustomAudienceBatch]; delete from [dbo].[CustomAudienceEntry];";
                tCommand.CommandTimeout = 300;
                tConnection.Open();
                tCommand.ExecuteNonQuery();
            }

            tDiscardedEntries++;
            tReportProgress = OnProgressChanged;
            if(tReportProgress != null)
            {
                tReportProgress(new Progress("Cleaning the CymeVex database.", 1, tDiscardedEntries));
            }
        }
    }
}
