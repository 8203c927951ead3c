/*
 * Handles an authenticated API request that adds, replaces or deletes one database connection
 * definition of a chosen kind (SQL, SQLAnywhere, Oracle or MySQL), then saves that kind's whole
 * list to an XML file. The request body is parsed by ApiCall.Get. The shared static
 * DataSource.Sources dictionary is split by exact runtime type into four per-kind collections, and
 * the chosen kind's collection and the dictionary are both updated by ID. That collection is
 * copied into a List and written over its file in the DataSources folder, and the whole dictionary
 * is returned as JSON.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceProcess;
using System.Text;
using System.Timers;
using Timer = System.Timers.Timer;

using GalveRixLib;
using GalveRixAdministration;
using System.Net.Http;
using System.Net.Mail;
using System.Dynamic;
using System.ServiceModel.Web;
using GalveRixLib.DataSources;
using Newtonsoft.Json;
using System.DirectoryServices;
using System.Threading;
using System.Net.Http.Headers;
using System.Security.AccessControl;

namespace ServiceConsole
{
    public partial class API : GalveRixLib.API.IAPI
    {
        /// <summary>
        /// The type argument picks the kind and must equal one of the four case labels exactly.
        /// delete is compared with the exact string "true", so any other value, null included,
        /// means save. Every path ends in a JSON response, and failures are reported in the
        /// response body, never thrown to the caller.
        /// </summary>
        public Stream SaveDataSources(Stream post, String type, String delete)
        {
            // A null UserInfo means the request is not tied to a user, and nothing below it runs.
            var input = ApiCall.Get(post);
            // This default is returned unchanged when there is no user, or when type matches no
            // case in the switch.
            var result = ApiResp.Post(null, null, ApiResult.InvalidUser);

            if (input.UserInfo != null)
            {
                Dictionary<string, GalveRixLib.DataSources.DataSource> sources = new Dictionary<string, GalveRixLib.DataSources.DataSource>();

                // The relative path resolves against the process's current working directory. It
                // is created if missing so the later File.WriteAllText calls have a folder to
                // write into.
                string path = "DataSources";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // The four per-kind collections are rebuilt from the shared dictionary on every
                // call. They are what gets serialized, so a saved file always reflects the
                // in-memory state of that kind plus this request's change.
                ObservableCollection<DataSourceSQL> dataSourcesSQL = new ObservableCollection<DataSourceSQL>();
                ObservableCollection<DataSourceMySQL> dataSourcesMySQL = new ObservableCollection<DataSourceMySQL>();
                ObservableCollection<DataSourceSAW> dataSourcesSQLAnywhere = new ObservableCollection<DataSourceSAW>();
                ObservableCollection<DataSourceOracle> dataSourcesOracle = new ObservableCollection<DataSourceOracle>();

                // Each kind is matched by exact type, not with "is", so an instance of a subclass
                // of one of these types goes into none of the four lists. No source lands in more
                // than one.
                foreach (GalveRixLib.DataSources.DataSource dataSource in GalveRixLib.DataSources.DataSource.Sources.Values)
                {
                    if (dataSource.GetType() == typeof(DataSourceSQL))
                    {
                        dataSourcesSQL.Add((DataSourceSQL)dataSource);
                    }
                    if (dataSource.GetType() == typeof(DataSourceSAW))
                    {
                        dataSourcesSQLAnywhere.Add((DataSourceSAW)dataSource);
                    }
                    if (dataSource.GetType() == typeof(DataSourceOracle))
                    {
                        dataSourcesOracle.Add((DataSourceOracle)dataSource);
                    }
                    if (dataSource.GetType() == typeof(DataSourceMySQL))
                    {
                        dataSourcesMySQL.Add((DataSourceMySQL)dataSource);
                    }
                }

                switch (type)
                {
                    case "SQL":
                        try
                        {
                            // The body content is turned into a string and read as JSON for this
                            // kind. A null Content or malformed JSON throws here, and the catch
                            // below handles it before any state has changed.
                            DataSourceSQL dataSourceSQL = JsonConvert.DeserializeObject<DataSourceSQL> (input.Content.ToString());

                            // Delete removes the ID from both the per-kind list and the shared
                            // dictionary. Deleting an ID that exists in neither changes nothing,
                            // but the file is still rewritten and a normal response is sent.
                            if (delete == "true")
                            {
                                if (dataSourcesSQL.Any(x => x.ID == dataSourceSQL.ID))
                                {
                                    // Single expects exactly one entry with this ID. A second
                                    // match would throw into the catch.
                                    dataSourcesSQL.Remove((from item in dataSourcesSQL where item.ID == dataSourceSQL.ID select item).Single());
                                }
                                // The shared dictionary is matched by key alone, so whatever
                                // source holds this ID is removed, whatever its kind. Only the SQL
                                // file is rewritten afterwards.
                                if (GalveRixLib.DataSources.DataSource.Sources.Any(x => x.Key == dataSourceSQL.ID))
                                {
                                    GalveRixLib.DataSources.DataSource.Sources.Remove(dataSourceSQL.ID);
                                }
                            }
                            else
                            {
                                // Save works as an upsert by ID: a new ID is appended, and an
                                // existing one is replaced by the incoming object.
                                if (!dataSourcesSQL.Any(x => x.ID == dataSourceSQL.ID))
                                {
                                    dataSourcesSQL.Add(dataSourceSQL);
                                }
                                else
                                {
                                    DataSourceSQL item = dataSourcesSQL.Where(x => x.ID == dataSourceSQL.ID).First();
                                    // A client can leave the password out to keep the stored one.
                                    // For example, sending ID "A" with PW null for an existing "A"
                                    // sets PW from the existing entry's PW, passed through
                                    // Encryption.B64Decode.
                                    if (dataSourceSQL.PW == null)
                                    {
                                        dataSourceSQL.PW = Encryption.B64Decode(item.PW);
                                    }
                                    // The replaced entry is removed and the new one appended, so
                                    // an update moves it to the end. For example, [A, B, C]
                                    // becomes [B, C, A] after updating A, and the saved file keeps
                                    // that order.
                                    dataSourcesSQL.Remove(item);
                                    dataSourcesSQL.Add(dataSourceSQL);
                                }

                                // The shared dictionary is keyed by ID and gets the same upsert.
                                // Remove followed by Add swaps in the incoming instance, so later
                                // readers of Sources see the new object rather than the old one.
                                if (!GalveRixLib.DataSources.DataSource.Sources.Any(x => x.Key == dataSourceSQL.ID))
                                {
                                    GalveRixLib.DataSources.DataSource.Sources.Add(dataSourceSQL.ID, dataSourceSQL);
                                }
                                else
                                {
                                    var dic = GalveRixLib.DataSources.DataSource.Sources.Where(x => x.Value.ID == dataSourceSQL.ID).First();
                                    DataSourceSQL item = dataSourcesSQL.Where(x => x.ID == dataSourceSQL.ID).First();
                                    if (dataSourceSQL.PW == null)
                                    {
                                        dataSourceSQL.PW = Encryption.B64Decode(item.PW);
                                    }
                                    GalveRixLib.DataSources.DataSource.Sources.Remove(dataSourceSQL.ID);
                                    GalveRixLib.DataSources.DataSource.Sources.Add(dataSourceSQL.ID, dataSourceSQL);
                                }
                            }
                            // Written after a delete too, so removing the last source of a kind empties its file.
                            if (dataSourcesSQL.Count != 0 || delete == "true")
                            {
                                // The collection is copied into a List because the serializer is
                                // told the type is List<DataSourceSQL>. The copy holds the same
                                // object references.
                                var cloneSQL = new List<DataSourceSQL>();

                                foreach (var d in dataSourcesSQL)
                                {
                                    cloneSQL.Add(d);
                                }
                                // WriteAllText replaces the entire file each time, so the file
                                // holds exactly the current SQL list and nothing earlier.
                                File.WriteAllText(Path.Combine(path, "DataSourcesSQL.xml"), XSerializer.Serialize(typeof(List<DataSourceSQL>), cloneSQL));
                            }
                            
                            // The response carries the whole shared dictionary, with sources of
                            // every kind, not only SQL ones. The dictionary itself is handed to
                            // ApiResp.Post.
                            sources = GalveRixLib.DataSources.DataSource.Sources;
                            result = ApiResp.Post(sources, input.UserInfo);
                        }
                        catch (Exception ex)
                        {
                            // The exception goes only to the console. Changes already made to the
                            // shared dictionary before the failure, such as a removal done before
                            // the file write threw, stay in memory.
                            System.Console.WriteLine(ex.ToString());
                            // Failures are reported with the InvalidUser result and an "Error"
                            // payload, the same status used when there is no user.
                            result = ApiResp.Post("Error", input.UserInfo, ApiResult.InvalidUser);
                        }
                        break;
                    // Same steps as the SQL case, for DataSourceSAW objects saved to
                    // DataSourcesSAW.xml.
                    case "SQLAnywhere":
                        try
                        {
                            DataSourceSAW dataSourceSQLAnywhere = JsonConvert.DeserializeObject<DataSourceSAW>(input.Content.ToString());

                            if (delete == "true")
                            {
                                if (dataSourcesSQLAnywhere.Any(x => x.ID == dataSourceSQLAnywhere.ID))
                                {
                                    dataSourcesSQLAnywhere.Remove((from item in dataSourcesSQLAnywhere where item.ID == dataSourceSQLAnywhere.ID select item).Single());
                                }
                                // As in the SQL case, the key match here removes a source of any
                                // kind that holds this ID.
                                if (GalveRixLib.DataSources.DataSource.Sources.Any(x => x.Key == dataSourceSQLAnywhere.ID))
                                {
                                    GalveRixLib.DataSources.DataSource.Sources.Remove(dataSourceSQLAnywhere.ID);
                                }
                            }
                            else
                            {
                                if (!dataSourcesSQLAnywhere.Any(x => x.ID == dataSourceSQLAnywhere.ID))
                                {
                                    dataSourcesSQLAnywhere.Add(dataSourceSQLAnywhere);
                                }
                                else
                                {
                                    DataSourceSAW item = dataSourcesSQLAnywhere.Where(x => x.ID == dataSourceSQLAnywhere.ID).First();
                                    // An omitted password is filled from the stored entry, and the
                                    // replaced entry moves to the end of the list.
                                    if (dataSourceSQLAnywhere.PW == null)
                                    {
                                        dataSourceSQLAnywhere.PW = Encryption.B64Decode(item.PW);
                                    }
                                    dataSourcesSQLAnywhere.Remove(item);
                                    dataSourcesSQLAnywhere.Add(dataSourceSQLAnywhere);
                                }
                                // Upsert into the shared dictionary, replacing any existing value
                                // under this ID with the incoming instance.
                                if (!GalveRixLib.DataSources.DataSource.Sources.Any(x => x.Key == dataSourceSQLAnywhere.ID))
                                {
                                    GalveRixLib.DataSources.DataSource.Sources.Add(dataSourceSQLAnywhere.ID, dataSourceSQLAnywhere);
                                }
                                else
                                {
                                    var dic = GalveRixLib.DataSources.DataSource.Sources.Where(x => x.Value.ID == dataSourceSQLAnywhere.ID).First();
                                    DataSourceSAW item = dataSourcesSQLAnywhere.Where(x => x.ID == dataSourceSQLAnywhere.ID).First();
                                    if (dataSourceSQLAnywhere.PW == null)
                                    {
                                        dataSourceSQLAnywhere.PW = Encryption.B64Decode(item.PW);
                                    }
                                    GalveRixLib.DataSources.DataSource.Sources.Remove(dataSourceSQLAnywhere.ID);
                                    GalveRixLib.DataSources.DataSource.Sources.Add(dataSourceSQLAnywhere.ID, dataSourceSQLAnywhere);
                                }
                            }
                            // Written after a delete too, so removing the last source of a kind empties its file.
                            if (dataSourcesSQLAnywhere.Count != 0 || delete == "true")
                            {
                                // Copied into a List to match the List<DataSourceSAW> type given
                                // to the serializer, then written over the whole file.
                                var cloneSAW = new List<DataSourceSAW>();

                                foreach (var d in dataSourcesSQLAnywhere)
                                {
                                    cloneSAW.Add(d);
                                }
                                File.WriteAllText(Path.Combine(path, "DataSourcesSAW.xml"), XSerializer.Serialize(typeof(List<DataSourceSAW>), cloneSAW));
                            }

                            // Returns every kind's sources, as the SQL case does.
                            sources = GalveRixLib.DataSources.DataSource.Sources;
                            result = ApiResp.Post(sources, input.UserInfo);
                        }
                        catch (Exception ex)
                        {
                            // The error is logged, and partial in-memory changes remain.
                            System.Console.WriteLine(ex.ToString());
                            result = ApiResp.Post("Error", input.UserInfo, ApiResult.InvalidUser);
                        }
                        break;
                    // Same steps again, for DataSourceOracle objects saved to
                    // DataSourcesOracle.xml.
                    case "Oracle":
                        try
                        {
                            DataSourceOracle dataSourceOracle = JsonConvert.DeserializeObject<DataSourceOracle>(input.Content.ToString());

                            if (delete == "true")
                            {
                                if (dataSourcesOracle.Any(x => x.ID == dataSourceOracle.ID))
                                {
                                    dataSourcesOracle.Remove((from item in dataSourcesOracle where item.ID == dataSourceOracle.ID select item).Single());
                                }
                                // The key-only match removes whatever source holds this ID, of any
                                // kind.
                                if (GalveRixLib.DataSources.DataSource.Sources.Any(x => x.Key == dataSourceOracle.ID))
                                {
                                    GalveRixLib.DataSources.DataSource.Sources.Remove(dataSourceOracle.ID);
                                }
                            }
                            else
                            {
                                if (!dataSourcesOracle.Any(x => x.ID == dataSourceOracle.ID))
                                {
                                    dataSourcesOracle.Add(dataSourceOracle);
                                }
                                else
                                {
                                    DataSourceOracle item = dataSourcesOracle.Where(x => x.ID == dataSourceOracle.ID).First();
                                    // An omitted password keeps the stored one; the updated entry
                                    // goes to the end of the list.
                                    if (dataSourceOracle.PW == null)
                                    {
                                        dataSourceOracle.PW = Encryption.B64Decode(item.PW);
                                    }
                                    dataSourcesOracle.Remove(item);
                                    dataSourcesOracle.Add(dataSourceOracle);
                                }
                                // Upsert by ID into the shared dictionary.
                                if (!GalveRixLib.DataSources.DataSource.Sources.Any(x => x.Key == dataSourceOracle.ID))
                                {
                                    GalveRixLib.DataSources.DataSource.Sources.Add(dataSourceOracle.ID, dataSourceOracle);
                                }
                                else
                                {
                                    var dic = GalveRixLib.DataSources.DataSource.Sources.Where(x => x.Value.ID == dataSourceOracle.ID).First();
                                    DataSourceOracle item = dataSourcesOracle.Where(x => x.ID == dataSourceOracle.ID).First();
                                    if (dataSourceOracle.PW == null)
                                    {
                                        dataSourceOracle.PW = Encryption.B64Decode(item.PW);
                                    }
                                    GalveRixLib.DataSources.DataSource.Sources.Remove(dataSourceOracle.ID);
                                    GalveRixLib.DataSources.DataSource.Sources.Add(dataSourceOracle.ID, dataSourceOracle);
                                }
                            }
                            // Written after a delete too, so removing the last source of a kind empties its file.
                            if (dataSourcesOracle.Count != 0 || delete == "true")
                            {
                                // List copy matching the List<DataSourceOracle> type passed to the
                                // serializer. The file is fully overwritten.
                                var cloneOracle = new List<DataSourceOracle>();

                                foreach (var d in dataSourcesOracle)
                                {
                                    cloneOracle.Add(d);
                                }
                                File.WriteAllText(Path.Combine(path, "DataSourcesOracle.xml"), XSerializer.Serialize(typeof(List<DataSourceOracle>), cloneOracle));
                            }

                            // The full dictionary of all kinds is the success payload.
                            sources = GalveRixLib.DataSources.DataSource.Sources;
                            result = ApiResp.Post(sources, input.UserInfo);
                        }
                        catch (Exception ex)
                        {
                            // Logged to the console only. Earlier in-memory edits are not undone.
                            System.Console.WriteLine(ex.ToString());
                            result = ApiResp.Post("Error", input.UserInfo, ApiResult.InvalidUser);
                        }
                        break;
                    // The last kind, DataSourceMySQL objects saved to DataSourcesMySQL.xml, with
                    // the same steps.
                    case "MySQL":
                        try
                        {
                            DataSourceMySQL dataSourceMySQL = JsonConvert.DeserializeObject<DataSourceMySQL>(input.Content.ToString());

                            if (delete == "true")
                            {
                                if (dataSourcesMySQL.Any(x => x.ID == dataSourceMySQL.ID))
                                {
                                    dataSourcesMySQL.Remove((from item in dataSourcesMySQL where item.ID == dataSourceMySQL.ID select item).Single());
                                }
                                // Removal from the shared dictionary matches on key alone.
                                if (GalveRixLib.DataSources.DataSource.Sources.Any(x => x.Key == dataSourceMySQL.ID))
                                {
                                    GalveRixLib.DataSources.DataSource.Sources.Remove(dataSourceMySQL.ID);
                                }
                            }
                            else
                            {
                                if (!dataSourcesMySQL.Any(x => x.ID == dataSourceMySQL.ID))
                                {
                                    dataSourcesMySQL.Add(dataSourceMySQL);
                                }
                                else
                                {
                                    DataSourceMySQL item = dataSourcesMySQL.Where(x => x.ID == dataSourceMySQL.ID).First();
                                    // Keeps the stored password when none is sent, then moves the
                                    // entry to the end of the list.
                                    if (dataSourceMySQL.PW == null)
                                    {
                                        dataSourceMySQL.PW = Encryption.B64Decode(item.PW);
                                    }
                                    dataSourcesMySQL.Remove(item);
                                    dataSourcesMySQL.Add(dataSourceMySQL);
                                }
                                // Upsert by ID into the shared dictionary.
                                if (!GalveRixLib.DataSources.DataSource.Sources.Any(x => x.Key == dataSourceMySQL.ID))
                                {
                                    GalveRixLib.DataSources.DataSource.Sources.Add(dataSourceMySQL.ID, dataSourceMySQL);
                                }
                                else
                                {
                                    var dic = GalveRixLib.DataSources.DataSource.Sources.Where(x => x.Value.ID == dataSourceMySQL.ID).First();
                                    DataSourceMySQL item = dataSourcesMySQL.Where(x => x.ID == dataSourceMySQL.ID).First();
                                    if (dataSourceMySQL.PW == null)
                                    {
                                        dataSourceMySQL.PW = Encryption.B64Decode(item.PW);
                                    }
                                    GalveRixLib.DataSources.DataSource.Sources.Remove(dataSourceMySQL.ID);
                                    GalveRixLib.DataSources.DataSource.Sources.Add(dataSourceMySQL.ID, dataSourceMySQL);
                                }
                            }
                            // Written after a delete too, so removing the last source of a kind empties its file.
                            if (dataSourcesMySQL.Count != 0 || delete == "true")
                            {
                                // List copy for the List<DataSourceMySQL> serializer type, written
                                // over the whole file.
                                var cloneMySQL = new List<DataSourceMySQL>();

                                foreach (var d in dataSourcesMySQL)
                                {
                                    cloneMySQL.Add(d);
                                }
                                File.WriteAllText(Path.Combine(path, "DataSourcesMySQL.xml"), XSerializer.Serialize(typeof(List<DataSourceMySQL>), cloneMySQL));
                            }

                            // Success returns the whole dictionary.
                            sources = GalveRixLib.DataSources.DataSource.Sources;
                            result = ApiResp.Post(sources, input.UserInfo);
                        }
                        catch (Exception ex)
                        {
                            // Logged to the console; in-memory changes made before the exception
                            // persist.
                            System.Console.WriteLine(ex.ToString());
                            result = ApiResp.Post("Error", input.UserInfo, ApiResult.InvalidUser);
                        }
                        break;
                }
            }

            // Set on every path, error and no-user responses included, so clients always receive
            // the body as UTF-8 JSON.
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json; charset=UTF-8";
            // The response string is encoded as UTF-8 into a new stream, which becomes the body
            // returned to the caller.
            return new MemoryStream(Encoding.UTF8.GetBytes(result));
        }
    }
}
