using GalveRixLib;
using GalveRixLib.DataSources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace WorkFlow.Tests
{
    /// <summary>
    /// The SQL task store on the SQL Server stand-in that stubs/start.sh starts: DBCreationTool's
    /// prompts, DBManager's writes from dbcache/ and SystemDataSource.ReadJobs.
    /// </summary>
    [Collection("service")]
    public class DatabaseTests
    {
        static readonly string Bin = Path.Combine(RunningService.Root, "007_ServiceConsole/bin/Debug");
        static readonly Guid Sample = Guid.Parse("7a5c0000-0000-4000-8000-000000000001");

        static string NewName() => "WF" + Guid.NewGuid().ToString("N").Substring(0, 8);

        static Dictionary<Guid, Job> ReadBack(string settingsFile)
        {
            // The service tests run before on this thread leave an ambient transaction on it,
            // which SqlClient would try to enlist in through a DTC.
            System.Transactions.Transaction.Current = null;
            XSerializer.DeSerialize(typeof(SystemDataSource), File.ReadAllText(settingsFile));
            SystemDataSource.UseSQL = false;
            return SystemDataSource.ReadJobs();
        }

        static bool Eventually(Func<bool> condition)
        {
            for (int i = 0; i < 150; i++) { if (condition()) return true; Thread.Sleep(200); }
            return false;
        }

        [Fact]
        public void DBCreationToolCreatesTheDatabaseAndConvertsTheFileTasks()
        {
            string folder = Path.Combine(Path.GetTempPath(), "wf-" + Guid.NewGuid().ToString("N")), db = NewName();
            Directory.CreateDirectory(Path.Combine(folder, "dbcache/failed"));
            Directory.CreateDirectory(Path.Combine(folder, "cfg"));
            Directory.CreateDirectory(Path.Combine(folder, "jobs"));
            File.Copy(Path.Combine(Bin, "config.ini"), Path.Combine(folder, "config.ini"));
            File.Copy(Path.Combine(Bin, "cfg/workFlowDB.sql"), Path.Combine(folder, "cfg/workFlowDB.sql"));
            File.Copy(Path.Combine(Bin, "jobs", Sample + ".job"), Path.Combine(folder, "jobs", Sample + ".job"));
            var second = new Job()
            {
                ID = Guid.NewGuid(), Caption = "[Entwurf] Reise", WorkFlowType = "Reise", IsPublished = true, LastAction = new DateTime(2026, 12, 2, 8, 30, 0),
                TotalTimeoutDate = new DateTime(2027, 1, 1), EscalationDate = new DateTime(2027, 1, 1),
                Users = new List<EGUID>(), Groups = new List<EString> { new EString("Team Nord") },
                Actions = new List<ActionDef> { new ActionDef() { Caption = "Buchen", NeedsSignature = true, Description = "bucht die Reise" } },
                // "N_1" after "Nr1": a caption is looked up as it is, not as a LIKE pattern.
                Attributes = new List<WFAttribute>
                {
                    new WFAttribute() { Caption = "Ziel", Type = WFAttribute.AttributeType.Text, Value = "Kiel", QueryName = "orte" },
                    new WFAttribute() { Caption = "Nr1", Type = WFAttribute.AttributeType.Text, Value = "1" },
                    new WFAttribute() { Caption = "N_1", Type = WFAttribute.AttributeType.Text, Value = "2" },
                },
                Positions = new List<ItemSet> { new ItemSet() { Values = new List<KeyValue<string, string>> { new KeyValue<string, string>() { Key = "Betrag", Value = "12,50" } } } },
                files = new List<DocumentInfo> { new DocumentInfo("beleg.pdf", true) { FileTime = new DateTime(2026, 12, 2), DocumentType = "Beleg", FileSize = 2048 } },
                MandatoryDocuments = new List<MandatoryDocumentsDescription> { new MandatoryDocumentsDescription() { DocumentType = "Beleg", Min = 1, Max = 3 } },
            };
            File.WriteAllText(Path.Combine(folder, "jobs", second.ID + ".job"), XSerializer.Serialize(typeof(Job), second));

            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(RunningService.Root, "002_DBCreationTool/bin/Debug/DBCreationTool.exe") + "\"")
            {
                WorkingDirectory = folder, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            var output = new StringBuilder();
            using (var tool = Process.Start(start))
            {
                tool.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                tool.BeginOutputReadLine();
                // A wrong password first, then "change": the same answers with the right one.
                tool.StandardInput.Write("\n" + db + "\n\n\nfalsch\ny\n\n" + db + "\n\n\nWorkFlow-2026\nn\n\ny\ny\n");
                tool.StandardInput.Flush();
                Assert.True(Eventually(() => { lock (output) return output.ToString().Split(new[] { "dbmanager: added to DB" }, StringSplitOptions.None).Length == 3; }), output.ToString());
                tool.StandardInput.WriteLine();
                Assert.True(tool.WaitForExit(30000));
            }
            Assert.Contains("Login failed for user 'SA'.", output.ToString());
            Assert.Contains("Database: " + db + " created;", output.ToString());
            Assert.Empty(Directory.GetFiles(Path.Combine(folder, "dbcache"), "*.job"));

            Dictionary<Guid, Job> jobs = ReadBack(Path.Combine(folder, "cfg/sql.config"));
            Assert.Equal("Meyer", jobs[Sample].Attributes.Single(a => a.Caption == "Kunde").Value);
            Assert.Equal("0a000000-0000-4000-8000-000000000002", jobs[Sample].Users.Single().guid.ToString());
            Job back = jobs[second.ID];
            Assert.Equal(new object[] { "[Entwurf] Reise", "Reise", "Team Nord", second.LastAction },
                new object[] { back.Caption, back.WorkFlowType, back.Groups.Single().str, back.LastAction });
            ActionDef action = back.Actions.Single();
            Assert.Equal(new object[] { "Buchen", true, "bucht die Reise" }, new object[] { action.Caption, action.NeedsSignature, action.Description });
            WFAttribute destination = back.Attributes.Single(a => a.Caption == "Ziel");
            Assert.Equal(new[] { "Kiel", "orte" }, new[] { destination.Value, destination.QueryName });
            Assert.Equal("2", back.Attributes.Single(a => a.Caption == "N_1").Value);
            Assert.Equal("12,50", back.Positions.Single().Values.Single().Value);
            Assert.Equal(new object[] { "beleg.pdf", "Beleg", 2048, true }, new object[] { back.files[0].FileName, back.files[0].DocumentType, back.files[0].FileSize, back.files[0].ForceOpen });
            Assert.Equal(new[] { 1, 3 }, new[] { back.MandatoryDocuments[0].Min, back.MandatoryDocuments[0].Max });
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ServerWritesSavedTasksThroughDBManagerRetriesHalfWrittenOnesKeepsFailedFilesAndMarksRemovedTasksDeleted()
        {
            var settings = new SystemDataSource() { ServerAddress = "localhost", DataBaseName = NewName(), TablePrefix = "e_", UserID = "SA", Password = DataSource.EncodeTo64("WorkFlow-2026") };
            SystemDataSource.UseSQL = false;
            System.Transactions.Transaction.Current = null;
            SystemDataSource.CreateDB(File.ReadAllText(Path.Combine(Bin, "cfg/workFlowDB.sql")).Replace("[DB_PREFIX]", "e_"));
            SystemDataSource.UpdateUserInDB(new List<UserSession> { new UserSession() { userGuid = Guid.NewGuid(), sAMAccountName = "maria", UserFullName = "Maria Muster", UserLvl = "user" } });
            string config = XSerializer.Serialize(typeof(SystemDataSource), settings), configFile = Path.Combine(Path.GetTempPath(), settings.DataBaseName + ".config");
            File.WriteAllText(configFile, config);
            using (var service = new RunningService(folder => File.WriteAllText(Path.Combine(folder, "cfg/sql.config"), config)))
            {
                RunningService.Post("task/" + Sample + "?action=" + RunningService.B64("Freigeben") + "&param=", RunningService.B64("{}"), "0a000000-0000-4000-8000-000000000002");
                Assert.True(Eventually(() => ReadBack(configFile).TryGetValue(Sample, out Job t) && t.SelectedAction == "Freigeben"));

                File.WriteAllText(Path.Combine(service.Folder, "dbcache/kaputt.job"), "kein Task");
                Assert.True(Eventually(() => File.Exists(Path.Combine(service.Folder, "dbcache/failed/kaputt.job"))));
                Assert.True(File.Exists(Path.Combine(service.Folder, "dbcache/errors.txt")));
                // A second broken file of that name replaces the first in failed/.
                File.WriteAllText(Path.Combine(service.Folder, "dbcache/kaputt.job"), "wieder kein Task");
                Assert.True(Eventually(() => File.ReadAllText(Path.Combine(service.Folder, "dbcache/failed/kaputt.job")) == "wieder kein Task"));

                // A task file that is still being written when DBManager first reads it.
                Guid id = Guid.NewGuid();
                string task = File.ReadAllText(Path.Combine(Bin, "jobs", Sample + ".job")).Replace(Sample.ToString(), id.ToString());
                using (var file = new StreamWriter(Path.Combine(service.Folder, "dbcache", id + ".job")))
                {
                    file.Write(task.Substring(0, task.Length / 2));
                    file.Flush();
                    Thread.Sleep(500);
                    file.Write(task.Substring(task.Length / 2));
                }
                Assert.True(Eventually(() => ReadBack(configFile).ContainsKey(id)));

                Assert.True(RestApiTests.Dpc().RemoveTask(Sample));
                Assert.True(Eventually(() => !ReadBack(configFile).ContainsKey(Sample)));
            }
            File.Delete(configFile);
        }
    }
}
