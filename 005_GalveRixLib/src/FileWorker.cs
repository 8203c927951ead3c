/*
 * Reads and writes the workflow's files under Settings.settings.RootFolder. Depending on
 * SystemDataSource flags, DeleteJob returns a delete query for the SQL store, deletes the job's
 * .job file, or does both. ReadJobs and its parallel variant ReadJobsNew load every .job file,
 * repair a few fields, move unreadable files aside, optionally save each job to the database and
 * report progress through PublicStatus. SaveFile maps a FileType to a target path and writes text
 * there as UTF-8.
 */
using GalveRixLib.DataSources;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.IO;
using System.Runtime.InteropServices;

namespace GalveRixLib
{
    public static class FileWorker
    {
        public static bool WriteForSystemAction = false;
        /// <summary>
        /// Load progress in percent, set by ReadJobs and ReadJobsNew. It becomes 101 once loading
        /// has finished, which separates that state from the last file reaching 100.
        /// </summary>
        public static double PublicStatus = 0;

        /// <summary>
        /// Sequence number appended to JobDone file names; SaveFile wraps it from 999999 back to 1
        /// so it always fits six zero-padded digits.
        /// </summary>
        private static int doneCounter = 1;

        public enum FileType
        {
            Job = 0,
            Template = 1,
            Map = 2,
            Settings = 3,
            User = 4,
            JobDone = 5,
            UMap = 6,  // for unassigned Jobs
            PDF = 7,
            DataBaseCache = 8
        }

        /// <summary>
        /// Löscht Job-File und sorgt für Aktuallität
        /// </summary>
        /// <param name="JobID">Benötigt nur eine JobID als String</param>
        /// <returns>Enthählt Ergebnis der Löschen Operation</returns>
        public static jobQuery DeleteJob(Guid JobID)
        {
            // The default result carries Guid.Empty as its ID; it is replaced by a justDelete
            // query for JobID only when UseSQL is set.
            jobQuery jQ = new jobQuery();
            jQ.ID = Guid.Empty.ToString();

            if (SystemDataSource.UseSQL)
            {
                jQ = new jobQuery();
                jQ.justDelete = true;
                jQ.ID = JobID.ToString();
            }
            // With UseFileBackup set, the file is deleted in addition to returning the SQL query;
            // a missing file is not treated as an error.
            if (!SystemDataSource.UseSQL || SystemDataSource.UseFileBackup)
            {
                string fileName = "";
                fileName = Settings.settings.RootFolder + Settings.settings.jobFolder  + "/" + JobID.ToString() + ".job";
                if (File.Exists(fileName))
                {
                    System.Threading.Thread.Sleep(50);
                    File.Delete(fileName);
                }
            }
            return jQ;
        }
        /// <summary>
        /// Liest alle im Workflowverzeichnis befindlichen tasks und fügt sie ein
        /// </summary>
        public static Dictionary<Guid, Job> ReadJobs(bool ConvertToDB)
        {
            UserSession ses = new UserSession();
            ses.userGuid = Guid.Empty;
            Dictionary<Guid, Job> ls = new Dictionary<Guid, Job>();
            string path = Settings.settings.RootFolder + Settings.settings.jobFolder;
            DirectoryInfo di = new DirectoryInfo(path);
            FileInfo[] files = di.GetFiles();
            System.IO.Directory.EnumerateFiles(Settings.settings.RootFolder + Settings.settings.jobFolder, "*.job", SearchOption.TopDirectoryOnly);
            StreamReader fl;
            List<string> broken = new List<string>();
            int counter = 1;
            foreach (var fileInfo in files)
            {
                // Progress counts every file in the folder, .job or not: with four files it goes
                // 25, 50, 75, 100.
                PublicStatus = System.Math.Round ((counter * 100) / (double)files.Length, 0);
                counter++;
                if (fileInfo.Extension == ".job")
                {
                    fl = new StreamReader(fileInfo.FullName, Encoding.UTF8, true);
                    try
                    {
                        // Any failure lands in the catch and marks the file as broken, including
                        // ls.Add throwing because another file already supplied the same job ID.
                        var tempJob = XSerializer.DeSerialize(typeof(Job), fl.ReadToEnd(), fileInfo.FullName) as Job;
                        if (tempJob.ItemTamplateName == null) tempJob.ItemTamplateName = "Default";
                        // Documents saved without an id get a fresh one, so every loaded document
                        // has a non-empty FileID.
                        foreach (var doc in tempJob.files)
                        {
                            if (doc.FileID == Guid.Empty)
                                doc.FileID = Guid.NewGuid();
                        }
                        ls.Add(tempJob.ID, tempJob);

                        fl.Close();
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message.ToString());
                        fl.Close();
                        broken.Add(fileInfo.Name);
                    }
                }
            }

            // corruptJobs is resolved against the process's current directory, not RootFolder.
            // Broken files are moved there after the scan, so they are no longer in the job folder
            // on the next load.
            if (!Directory.Exists("corruptJobs"))
                Directory.CreateDirectory("corruptJobs");

            foreach (var broke in broken)
            {
                File.Move(Path.Combine(di.FullName, broke), Path.Combine("corruptJobs", broke));
            }
            counter = 1;
            // Saves each loaded job through Job.Save with an empty argument. This runs after
            // broken files are moved, so only jobs that deserialized reach the database.
            if(ConvertToDB)
            {
                foreach(var job in ls)
                {
                    Console.WriteLine("insert into DB (" + counter + "/" + ls.Count + ")");
                    counter++;
                    job.Value.Save("");
                }
            }
            PublicStatus = 101;
            // Builds a new dictionary inserted in ascending CreationDate order.
            return ls.OrderBy(x => x.Value.CreationDate).ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Liest alle im Workflowverzeichnis befindlichen tasks und fügt sie ein
        /// </summary>
        public static Dictionary<Guid, Job> ReadJobsNew(bool ConvertToDB)
        {
            UserSession ses = new UserSession();
            ses.userGuid = Guid.Empty;
            string path = Settings.settings.RootFolder + Settings.settings.jobFolder;
            DirectoryInfo di = new DirectoryInfo(path);
            FileInfo[] files = di.GetFiles();

            ConcurrentBag<string> corruptedJobs = new ConcurrentBag<string>();
            ConcurrentBag<Job> tempJobs = new ConcurrentBag<Job>();
            int counter = 1;

            // Same steps as ReadJobs, run with at most one task per processor. Results are
            // gathered in thread-safe bags, so their order is arbitrary until the final sort.
            Parallel.For(0, files.Length, new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, (i) =>
            {
                PublicStatus = System.Math.Round((counter * 100) / (double)files.Length, 0);
                counter++;
                if (files[i].Extension == ".job")
                {
                    var fl = new StreamReader(files[i].FullName, Encoding.UTF8, true);
                  


                    try
                    {
                        var tempJob = XSerializer.DeSerialize(typeof(Job), fl.ReadToEnd(), files[i].FullName) as Job;
                        if (tempJob.ItemTamplateName == null) tempJob.ItemTamplateName = "Default";
                        // Unlike ReadJobs, this marks a published job that has a selected action
                        // as finished on load.
                        if (!string.IsNullOrEmpty(tempJob.SelectedAction) && tempJob.IsPublished) tempJob.IsFinished = true;
                        foreach (var doc in tempJob.files)
                        {
                            if (doc.FileID == Guid.Empty)
                                doc.FileID = Guid.NewGuid();
                        }
                        // Duplicate job IDs are not detected at this point; they make the final
                        // ToDictionary throw, whereas ReadJobs moves such a file to corruptJobs.
                        tempJobs.Add(tempJob);
                        fl.Close();
                        fl.Dispose();
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message.ToString());
                        fl.Close();
                        corruptedJobs.Add(files[i].Name);
                    }
                }
            });

            if (!Directory.Exists("corruptJobs"))
                Directory.CreateDirectory("corruptJobs");

            foreach (var corruptedJob in corruptedJobs)
            {
                File.Move(Path.Combine(di.FullName, corruptedJob), Path.Combine("corruptJobs", corruptedJob));
            }
            counter = 1;
            if (ConvertToDB)
            {
                foreach (var job in tempJobs)
                {
                    Console.WriteLine("insert into DB (" + counter + "/" + tempJobs.Count + ")");
                    counter++;
                    job.Save("");
                }
            }
            PublicStatus = 101;
            return tempJobs.OrderBy(x => x.CreationDate).ToDictionary(x => x.ID, x => x);
        }
        /// <summary>
        /// Liest die Berechtigungen für neue Jobs aus NewJobPermissions.xml.
        /// </summary>
        /// <returns>Neues Assignment für einen neunen Job</returns>
        public static List<NewJobPermissions> ReadNewJobAssignment()
        {
            // Returns an empty list when NewJobPermissions.xml is missing or when deserializing it
            // throws.
            List<NewJobPermissions> Permis = new List<NewJobPermissions>();
            if (File.Exists(Settings.settings.cfgFolder +"NewJobPermissions.xml"))
            {
                try
                {
                    Permis = (List<NewJobPermissions>)XSerializer.DeSerialize(typeof(List<NewJobPermissions>), File.ReadAllText(Settings.settings.cfgFolder + "NewJobPermissions.xml"));
                }
                catch { }
            }
            return Permis;
        }
        /// <summary>
        /// Sichert ein File auf der Festplatte
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="Content"></param>
        /// <param name="ft"></param>
        public static void SaveFile(string FileName, string Content, FileType ft, string DoneFolder="")
        {
            // Paths are built by plain concatenation onto RootFolder, with no separator inserted
            // between RootFolder, the folder setting and FileName.
            string ExtendFolder = Settings.settings.RootFolder;
            if (ft == FileType.Job)
                ExtendFolder +=Settings.settings.jobFolder + FileName + ".job";
            if (ft == FileType.DataBaseCache)
                ExtendFolder += Path.Combine("dbcache", FileName + "." + DateTime.Now.Ticks.ToString() + ".job");
            // Done files are named from the current tick count and the six-digit counter, for
            // example <ticks>_000042.txt, so two writes in the same tick still get different
            // names.
            if (ft == FileType.JobDone)
            {
                if (DoneFolder != "")
                {
                    // Only a caller-supplied DoneFolder is created on demand; the default
                    // doneFolder must already exist, or File.WriteAllText throws.
                    if (!Directory.Exists(ExtendFolder + DoneFolder))
                    {
                        Directory.CreateDirectory(ExtendFolder + DoneFolder);
                    }
                    ExtendFolder += DoneFolder + DateTime.Now.Ticks.ToString() + "_" + doneCounter.ToString().PadLeft(6, '0') + ".txt";

                }
                else
                ExtendFolder += Settings.settings.doneFolder + DateTime.Now.Ticks.ToString() + "_" + doneCounter.ToString().PadLeft(6, '0') + ".txt";
                doneCounter++;
                if (doneCounter >= 1000000) doneCounter = 1;
            }
            if (ft == FileType.User)
                ExtendFolder +=Settings.settings.userManagers + FileName + ".xml";
            if (ft == FileType.Settings)
                ExtendFolder += FileName + ".cfg";
            // Map and UMap write under a Work subfolder joined with a backslash; UMap always
            // writes unassigned.map and ignores FileName.
            if (ft == FileType.Map)
                ExtendFolder +=Settings.settings.MapsFolder + "Work\\" + FileName + ".map";
            if (ft == FileType.UMap)
                ExtendFolder += Settings.settings.MapsFolder + "Work\\" + "unassigned.map";
            if (ft == FileType.Template)
                ExtendFolder +=Settings.settings.cfgFolder + FileName;
            // File.WriteAllText replaces any existing file at the path.
            File.WriteAllText(ExtendFolder, Content,Encoding.UTF8);
        }
    }
}
