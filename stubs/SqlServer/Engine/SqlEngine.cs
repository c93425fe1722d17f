// Stand-in for SQL Server: the CymeVex database of CymeVex.sql, held in memory per connection string.
namespace SqlServer.Engine
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text.RegularExpressions;

    public class SqlResult
    {
        public DataTable Table { get; set; }

        public int ReturnValue { get; set; }
    }

    public static class SqlEngine
    {
        private const string Entry = "CustomAudienceEntry", Batch = "CustomAudienceBatch", Link = "CustomAudienceBatchEntry";
        /// <summary>
        /// Each connection string gets its own in-memory DataSet, built on first use by Open and
        /// dropped by Reset or when the process ends, whereas SQL Server keeps data on disk and
        /// shares it across connections.
        /// </summary>
        private static readonly Dictionary<string, DataSet> Databases = new Dictionary<string, DataSet>();
        private static readonly string[] Fields = { "EmailHash", "PhoneNumberHash", "FacebookUid", "FacebookAppId" };

        public static void Reset()
        {
            lock (Databases)
            {
                Databases.Clear();
            }
        }

        public static DataTable Select(string connectionString, string table)
        {
            lock (Databases)
            {
                return Open(connectionString).Tables[Name(table)].Copy();
            }
        }

        public static void BulkCopy(string connectionString, string destinationTable, DataTable source, IEnumerable<KeyValuePair<string, string>> mappings)
        {
            lock (Databases)
            {
                if (Name(destinationTable) != Entry)
                {
                    throw new InvalidOperationException("Cannot access destination table '" + destinationTable + "'.");
                }

                var entries = Open(connectionString).Tables[Entry];
                foreach (DataRow row in source.Rows)
                {
                    var entry = entries.NewRow();
                    entry["Id"] = Guid.NewGuid();
                    // When no mappings are given, only the generated Id is filled and every source
                    // column is skipped, unlike SqlBulkCopy, which maps columns by ordinal
                    // position when ColumnMappings is empty.
                    foreach (var mapping in mappings)
                    {
                        entry[mapping.Value] = row[mapping.Key];
                    }

                    entries.Rows.Add(entry);
                }
            }
        }

        /// <summary>
        /// Failures come back as InvalidOperationException or the System.Data exceptions raised by
        /// DataTable constraints, not as the SqlException that SqlClient raises for SQL Server
        /// errors.
        /// </summary>
        public static SqlResult Execute(string connectionString, CommandType commandType, string commandText, IDictionary<string, object> parameters)
        {
            lock (Databases)
            {
                var db = Open(connectionString);
                var result = new SqlResult();
                if (commandType == CommandType.Text)
                {
                    // Text commands only accept semicolon-separated "delete from" statements on
                    // the entry or batch table and reject anything else, while SQL Server runs
                    // arbitrary T-SQL.
                    foreach (var statement in commandText.Split(';').Select(s => s.Trim()).Where(s => s.Length > 0))
                    {
                        var match = Regex.Match(statement, @"^delete\s+from\s+(\S+)$", RegexOptions.IgnoreCase);
                        var table = match.Success ? Name(match.Groups[1].Value) : null;
                        if (table != Entry && table != Batch)
                        {
                            throw new InvalidOperationException("The command text is not supported: " + statement);
                        }

                        Delete(db, db.Tables[table].Rows.Cast<DataRow>());
                    }

                    return result;
                }

                var procedure = Name(commandText);
                Func<string, object> p = name =>
                {
                    object value;
                    if (!parameters.TryGetValue(name, out value))
                    {
                        throw new InvalidOperationException("Procedure or function '" + procedure + "' expects parameter '" + name + "', which was not supplied.");
                    }

                    return value;
                };
                Func<string, DataRow[]> ofAudience = table => db.Tables[table].Rows.Cast<DataRow>().Where(r => r["CustomAudienceId"].Equals(p("@CustomAudienceId"))).ToArray();
                var entries = db.Tables[Entry];
                var batches = db.Tables[Batch];
                var links = db.Tables[Link];
                var delta = Regex.Match(procedure, "^(BatchCustomAudienceEntriesWith|GetCustomAudienceBatch)(DeltaPlus|DeltaMinus)(Emails|PhoneNumbers|FacebookUids)$");
                if (delta.Success)
                {
                    var plus = delta.Groups[2].Value == "DeltaPlus";
                    var schema = Array.IndexOf(new[] { "Emails", "PhoneNumbers", "FacebookUids" }, delta.Groups[3].Value) + 1;
                    string from = plus ? "New" : "Current", other = plus ? "Current" : "New", value = Fields[schema - 1];
                    if (delta.Groups[1].Value.StartsWith("Get"))
                    {
                        var fields = schema == 3 ? new[] { value, "FacebookAppId" } : new[] { value };
                        result.Table = Table(null, fields.SelectMany(f => new object[] { f, typeof(string) }).ToArray());
                        foreach (var link in links.Rows.Cast<DataRow>().Where(l => l["BatchId"].Equals(p("@BatchId"))))
                        {
                            var entry = entries.Rows.Find(link["EntryId"]);
                            result.Table.Rows.Add(fields.Select(f => entry[from + f]).ToArray());
                        }

                        return result;
                    }

                    var batchType = (byte)(plus ? 1 : 2);
                    var batchSchema = (byte)schema;
                    var batched = new HashSet<object>(links.Rows.Cast<DataRow>()
                        .Where(l => batches.Rows.Find(l["BatchId"])["BatchType"].Equals(batchType) && batches.Rows.Find(l["BatchId"])["BatchSchema"].Equals(batchSchema))
                        .Select(l => l["EntryId"]));
                    var selected = ofAudience(Entry).Where(e => !e.IsNull(from + value) && !e[from + value].Equals(e[other + value]) && !batched.Contains(e["Id"])).ToList();
                    parameters["@BatchId"] = DBNull.Value;
                    if (selected.Count > 0)
                    {
                        var batchId = Guid.NewGuid();
                        batches.Rows.Add(batchId, p("@Partition"), p("@CustomAudienceId"), batchType, batchSchema, false, 0);
                        selected.ForEach(e => links.Rows.Add(batchId, e["Id"]));
                        parameters["@BatchId"] = batchId;
                    }

                    result.ReturnValue = selected.Count;
                    return result;
                }

                switch (procedure)
                {
                    case "GetCustomAudienceBatchesCount":
                        result.Table = Scalar(ofAudience(Batch).Count(b => b["IsSent"].Equals(p("@IsSent"))));
                        break;
                    case "GetCustomAudienceBatch":
                        result.Table = batches.Clone();
                        foreach (var row in ofAudience(Batch).Where(b => b["BatchType"].Equals(p("@BatchType")) && b["BatchSchema"].Equals(p("@BatchSchema")) && b["IsSent"].Equals(p("@IsSent"))).Take(1))
                        {
                            result.Table.ImportRow(row);
                        }

                        break;
                    case "UpdateCustomAudienceBatch":
                        foreach (var row in batches.Rows.Cast<DataRow>().Where(b => b["Id"].Equals(p("@BatchId"))))
                        {
                            row["IsSent"] = p("@IsSent");
                            row["EntriesSent"] = p("@EntriesSent");
                        }

                        break;
                    case "SplitCustomAudienceBatch":
                        var size = (int)p("@BatchSize");
                        var source = batches.Rows.Find(p("@BatchId"));
                        var rest = size < 1 || source == null ? new DataRow[0] : links.Rows.Cast<DataRow>().Where(l => l["BatchId"].Equals(source["Id"])).Skip(size).ToArray();
                        for (var i = 0; i < rest.Length; i += size)
                        {
                            var batchId = Guid.NewGuid();
                            batches.Rows.Add(batchId, source["Partition"], source["CustomAudienceId"], source["BatchType"], source["BatchSchema"], false, 0);
                            rest.Skip(i).Take(size).ToList().ForEach(l => l["BatchId"] = batchId);
                        }

                        break;
                    case "DeleteCustomAudienceBatches":
                        Delete(db, ofAudience(Batch));
                        break;
                    case "GetCustomAudienceEntriesCount":
                        result.Table = Scalar(ofAudience(Entry).Length);
                        break;
                    case "MergeCustomAudienceEntries":
                        var existing = ofAudience(Entry).ToDictionary(e => e["ContactId"]);
                        var list = ((DataTable)p("@CustomAudienceList")).Rows.Cast<DataRow>().ToList();
                        if (list.GroupBy(r => r["ContactId"]).Any(g => g.Count() > 1))
                        {
                            throw new InvalidOperationException("Violation of PRIMARY KEY constraint: duplicate ContactId in @CustomAudienceList.");
                        }

                        foreach (var row in list)
                        {
                            DataRow entry;
                            if (!existing.TryGetValue(row["ContactId"], out entry))
                            {
                                entry = existing[row["ContactId"]] = entries.Rows.Add(Guid.NewGuid(), p("@Partition"), p("@CustomAudienceId"), row["ContactId"]);
                            }

                            foreach (var field in Fields)
                            {
                                entry["New" + field] = row[field];
                            }
                        }

                        break;
                    case "MoveCustomAudienceEntriesNewDataToCurrentData":
                        foreach (var entry in ofAudience(Entry))
                        {
                            foreach (var field in Fields)
                            {
                                entry["Current" + field] = entry["New" + field];
                                entry["New" + field] = DBNull.Value;
                            }
                        }

                        break;
                    case "DeleteEmptyCustomAudienceEntries":
                        Delete(db, ofAudience(Entry).Where(e => Fields.Take(3).All(f => e.IsNull("Current" + f) && e.IsNull("New" + f))));
                        break;
                    case "DeleteCustomAudienceEntries":
                        Delete(db, ofAudience(Entry));
                        break;
                    case "GetCurrentCustomAudiencePartition":
                        result.Table = Table(null, "Partition", typeof(int));
                        foreach (var entry in ofAudience(Entry).Take(1))
                        {
                            result.Table.Rows.Add(entry["Partition"]);
                        }

                        break;
                    case "GetSmallestCustomAudiencePartition":
                        result.Table = Table(null, "Partition", typeof(int));
                        foreach (var partition in db.Tables["CustomAudiencePartition"].Rows.Cast<DataRow>().Select(r => (int)r[0])
                            .OrderBy(n => entries.Rows.Cast<DataRow>().Count(e => e["Partition"].Equals(n))).ThenBy(n => n).Take(1))
                        {
                            result.Table.Rows.Add(partition);
                        }

                        break;
                    default:
                        throw new InvalidOperationException("Could not find stored procedure '" + commandText + "'.");
                }

                return result;
            }
        }

        private static string Name(string name)
        {
            name = name.Trim().Replace("[", string.Empty).Replace("]", string.Empty);
            return name.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase) ? name.Substring(4) : name;
        }

        private static DataTable Table(string name, params object[] columns)
        {
            var table = new DataTable(name);
            for (var i = 0; i < columns.Length; i += 2)
            {
                table.Columns.Add((string)columns[i], (Type)columns[i + 1]).AllowDBNull = (Type)columns[i + 1] == typeof(string);
            }

            return table;
        }

        private static DataTable Scalar(int value)
        {
            var table = Table(null, string.Empty, typeof(int));
            table.Rows.Add(value);
            return table;
        }

        private static void Delete(DataSet db, IEnumerable<DataRow> rows)
        {
            foreach (var row in rows.ToList())
            {
                var key = row.Table.TableName == Entry ? "EntryId" : "BatchId";
                foreach (var link in db.Tables[Link].Rows.Cast<DataRow>().Where(l => l[key].Equals(row["Id"])).ToList())
                {
                    db.Tables[Link].Rows.Remove(link);
                }

                row.Table.Rows.Remove(row);
            }
        }

        private static DataSet Open(string connectionString)
        {
            DataSet db;
            if (!Databases.TryGetValue(connectionString, out db))
            {
                db = new DataSet();
                var entry = Table(Entry, "Id", typeof(Guid), "Partition", typeof(int), "CustomAudienceId", typeof(Guid), "ContactId", typeof(Guid));
                foreach (var field in new[] { "Current", "New" }.SelectMany(s => Fields.Select(f => s + f)))
                {
                    entry.Columns.Add(field, typeof(string));
                }

                entry.PrimaryKey = new[] { entry.Columns["Id"] };
                entry.Constraints.Add(new UniqueConstraint(new[] { entry.Columns["CustomAudienceId"], entry.Columns["ContactId"] }));
                var batch = Table(Batch, "Id", typeof(Guid), "Partition", typeof(int), "CustomAudienceId", typeof(Guid), "BatchType", typeof(byte), "BatchSchema", typeof(byte), "IsSent", typeof(bool), "EntriesSent", typeof(int));
                batch.PrimaryKey = new[] { batch.Columns["Id"] };
                var link = Table(Link, "BatchId", typeof(Guid), "EntryId", typeof(Guid));
                link.PrimaryKey = new[] { link.Columns["BatchId"], link.Columns["EntryId"] };
                var partitions = Table("CustomAudiencePartition", "Partition", typeof(int));
                for (var i = 1; i <= 4; i++)
                {
                    partitions.Rows.Add(i);
                }

                db.Tables.AddRange(new[] { entry, batch, link, partitions });
                Databases[connectionString] = db;
            }

            return db;
        }
    }
}
