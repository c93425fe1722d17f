/*
 * Reads the entries of one custom audience batch by running one of six stored procedures, chosen
 * from the batch's type and schema through the nested StoredProcedureNames table. The constructor
 * binds the batch id and keeps the schema. Execute then reads every row of the first result set
 * and passes each to ReadCustomAudienceEntryData, which fills only the fields that belong to that
 * schema. The batch id is set only in the constructor, so each batch needs its own instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;
using System.Transactions;

using Sitecore.CymeVex.Domain.Model;
using Sitecore.CymeVex.DataAccess.SqlServer.StoredProcedures;
using Sitecore.CymeVex.DataAccess.SqlServer.UserDefinedTypes;
using Sitecore.CymeVex.DataAccess.SqlServer.Tables;
namespace Sitecore.CymeVex.DataAccess.SqlServer.StoredProcedures
{
	public class GetCustomAudienceBatchEntriesProcedure : StrongTypedStoredProcedure
	{
		public const string BatchIdParameterName = "@BatchId";
		/// <summary>
		/// The procedure name is looked up inside the base-constructor call, so a type or schema
		/// missing from StoredProcedureNames throws KeyNotFoundException before any parameter is
		/// added. For example, DeltaMinus with FacebookUids selects
		/// "[dbo].[GetCustomAudienceBatchDeltaMinusFacebookUids]".
		/// </summary>
		public GetCustomAudienceBatchEntriesProcedure(CustomAudienceBatch customAudienceBatch, SqlConnection sqlConnection) : base(StoredProcedureNames[customAudienceBatch.BatchType][customAudienceBatch.BatchSchema], sqlConnection)
		{
			InnerCommand.Parameters.Add(new SqlParameter(BatchIdParameterName, SqlDbType.UniqueIdentifier));
			InnerCommand.Parameters[BatchIdParameterName].Value =  customAudienceBatch.Id;
			BatchSchema = customAudienceBatch.BatchSchema;
		}

		/// <summary>
		/// The schema is kept because the row reader needs it for every row to decide which columns
		/// to read.
		/// </summary>
		protected CustomAudienceBatchSchema BatchSchema { get; private set; }

		/// <summary>
		/// All rows are copied into a list before returning, so the reader is already disposed when
		/// the caller enumerates. A procedure that returns no rows gives an empty list, not null.
		/// </summary>
		public IEnumerable<CustomAudienceEntryData> Execute()
		{
			var entries = new List<CustomAudienceEntryData>();
			// SingleResult limits reading to the first result set, so any later sets the procedure
			// returns are ignored.
			using (var reader = InnerCommand.ExecuteReader(CommandBehavior.SingleResult)) {
			while(reader.Read())
			{
				entries.Add(ReadCustomAudienceEntryData(reader));
			}
			}
			return entries;
		}
		#region Reader

		/// <summary>
		/// Columns are looked up by name on every row, and GetOrdinal throws if the expected column
		/// is absent. A NULL column leaves the matching property unset rather than failing.
		/// </summary>
		protected CustomAudienceEntryData ReadCustomAudienceEntryData(IDataReader reader)
		{
			var customAudienceEntryData = new CustomAudienceEntryData();
			switch (BatchSchema)
			{
				case CustomAudienceBatchSchema.Emails:
				var emailHashColumnOrdinal = reader.GetOrdinal("EmailHash");
				if (!reader.IsDBNull(emailHashColumnOrdinal)) {
				customAudienceEntryData.EmailHash = reader.GetString(emailHashColumnOrdinal);
				}
				break;
				case CustomAudienceBatchSchema.PhoneNumbers:
				var phoneNumberHashColumnOrdinal = reader.GetOrdinal("PhoneNumberHash");
				if (!reader.IsDBNull(phoneNumberHashColumnOrdinal)) {
				customAudienceEntryData.PhoneNumberHash = reader.GetString(phoneNumberHashColumnOrdinal);
				}
				break;
				// The uid and app id are checked separately, so a row may yield one without the
				// other.
				case CustomAudienceBatchSchema.FacebookUids:
				var facebookUidColumnOrdinal = reader.GetOrdinal("FacebookUid");
				var facebookAppIdColumnOrdinal = reader.GetOrdinal("FacebookAppId");
				if (!reader.IsDBNull(facebookUidColumnOrdinal)) {
				customAudienceEntryData.FacebookUid = reader.GetString(facebookUidColumnOrdinal);
				}
				if (!reader.IsDBNull(facebookAppIdColumnOrdinal)) {
				customAudienceEntryData.FacebookAppId = reader.GetString(facebookAppIdColumnOrdinal);
				}
				break;
				// Only reachable if StoredProcedureNames gains a schema that has no case here,
				// because the constructor's lookup rejects any other schema first.
				default:
				throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "The batch schema {0} is not supported.", BatchSchema));
			}
			return customAudienceEntryData;
		}
		#endregion
		/// <summary>
		/// The table is keyed first by batch type, then by schema, and both types list the same
		/// three schemas as the switch above. Adding a schema means adding it here for each type
		/// and adding a case in ReadCustomAudienceEntryData.
		/// </summary>
		protected static readonly IDictionary<CustomAudienceBatchType, IDictionary<CustomAudienceBatchSchema, string>> StoredProcedureNames = new Dictionary<CustomAudienceBatchType, IDictionary<CustomAudienceBatchSchema, string>>
		{
				{
					CustomAudienceBatchType.DeltaPlus, new Dictionary<CustomAudienceBatchSchema, string>
					{
						{ CustomAudienceBatchSchema.Emails, "[dbo].[GetCustomAudienceBatchDeltaPlusEmails]" },
						{ CustomAudienceBatchSchema.PhoneNumbers, "[dbo].[GetCustomAudienceBatchDeltaPlusPhoneNumbers]" },
						{ CustomAudienceBatchSchema.FacebookUids, "[dbo].[GetCustomAudienceBatchDeltaPlusFacebookUids]" },
					}
				},
				{
					CustomAudienceBatchType.DeltaMinus, new Dictionary<CustomAudienceBatchSchema, string>
					{
						{ CustomAudienceBatchSchema.Emails, "[dbo].[GetCustomAudienceBatchDeltaMinusEmails]" },
						{ CustomAudienceBatchSchema.PhoneNumbers, "[dbo].[GetCustomAudienceBatchDeltaMinusPhoneNumbers]" },
						{ CustomAudienceBatchSchema.FacebookUids, "[dbo].[GetCustomAudienceBatchDeltaMinusFacebookUids]" },
					}
				},
		};



	}
}
