/*
 * Turns job files dropped into the dbcache folder into database writes. A FileSystemWatcher calls
 * update whenever a file is created there; update adds new *.job files to a static queue and
 * starts a thread running startQueue. startQueue reads each queued file as a Job, writes it with
 * SystemDataSource.StartTransaction, then deletes the file or moves it into the job folder, and
 * runs any delete queries from DeleteJob once the file queue is empty. Files that keep failing go
 * to dbcache/failed, and errors are appended to dbcache/errors.txt. Init must run first, and all
 * state is held in static fields.
 */
using GalveRixLib;
using GalveRixLib.DataSources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace DBManager
{
    public class DataBaseManager
    {
        /// <summary>
        /// First-in, first-out list of job files; startQueue always works on index 0 and removes it
        /// only once it is done or given up.
        /// </summary>
        private static List<FileInfo> queue = new List<FileInfo>();
        /// <summary>
        /// Delete queries added by DeleteJob, each run once after the file queue has drained.
        /// </summary>
        private static List<jobQuery> waitForDelete = new List<jobQuery>();
        /// <summary>
        /// Set while update scans the folder, so a second update call polls until the scan ends.
        /// </summary>
        private static bool working = false;
        private static bool queueRunning = false;
        /// <summary>
        /// Created in Init, which points it at dbcache and turns on its events.
        /// </summary>
        private static FileSystemWatcher fsw = new FileSystemWatcher();
        private static Thread updater;
        /// <summary>
        /// Retry counts keyed by full path; startQueue clears it each time it is called.
        /// </summary>
        private static Dictionary<string, int> failedCounter = new Dictionary<string, int>();
        // The queue entry whose task is already in the database, so a failed delete or move of
        // its file retries the file operation only.
        private static FileInfo written;

        /// <summary>
        /// Counts one more failure for the path and returns true once the count passes 20, so the
        /// 21st failure of the same file gives up. For example, the first call adds the key at 0
        /// and raises it to 1, returning false.
        /// </summary>
        public static bool failedFinally(string file)
        {
            if (!failedCounter.ContainsKey(file))
            {
                failedCounter.Add(file, 0);
            }
            failedCounter[file]++;
            if (failedCounter[file] > 20)
            {
                return true;
            }
          return false;
        }


        public static void Init(SystemDataSource sdc)
        {
       

            // A relative path, so dbcache is resolved against the process working directory.
            fsw.Path = "dbcache";
            fsw.Created += Fsw_Created;
            fsw.EnableRaisingEvents = true;


            Console.WriteLine("dbmanager init done");
        }

        private static void Fsw_Created(object sender, FileSystemEventArgs e)
        {
        
            Console.WriteLine("dbmanager: detected changes");
            update();
        }

        /// <summary>
        /// Runs startQueue on the caller's thread; if a run is already active, that call only logs,
        /// and the query is left for the active run's delete loop.
        /// </summary>
        public static void DeleteJob(jobQuery query)
        {
            lock (waitForDelete) waitForDelete.Add(query);
            startQueue();
        }


        public static void update()
        {
         
            Console.WriteLine("dbmanager: start update");
            // Polls once a second until an earlier scan clears the flag.
            while (working)
            {
                Console.WriteLine("dbmanager: waiting for reading");
                Thread.Sleep(1000);
            }
            working = true;
            Console.WriteLine("dbmanager: try read");
            try
            {
                var files = new DirectoryInfo("dbcache").GetFiles("*.job");
                // The lock covers the whole loop, so the queue does not change while names are
                // checked.
                lock (queue)
                foreach (var file in files)
                {
                    bool queued = false;
                    foreach (var queuedFile in queue)
                    {
                        // Matches by file name only, so a file already queued, or still being
                        // retried, is not added twice when more files arrive.
                        if (queuedFile.Name == file.Name)
                        {
                            queued = true;
                            break;
                        }
                    }
                    if (!queued)
                    {
                        queue.Add(file);
                    }
                }
            }
            catch
            {
                Console.WriteLine("dbmanager: read failed");
            }

  
            // Cleared even when the scan failed, and the worker thread is started either way to
            // drain whatever is already queued.
            working = false;
            Console.WriteLine("dbmanager: start db update que");
            updater = new Thread(startQueue);
            updater.Start();
        }

        private static void startQueue()
        {
          
            Console.WriteLine("dbmanager: start transaction");
            failedCounter.Clear();
            // Only one run works the queues at a time; a call made during a run logs and returns
            // without touching them.
            if (!queueRunning)
            {
                try
                {
                    queueRunning = true;
                    while (queue.Count > 0)
                    {
                        try
                        {
                            Job job = (Job)XSerializer.DeSerialize(typeof(Job), File.ReadAllText(queue[0].FullName));
                            // Compares the FileInfo reference. During a retry the same object is
                            // still at the head, so the job is not written to the database a
                            // second time.
                            if (written != queue[0])
                            {
                                SystemDataSource.StartTransaction(job.toQuery());
                                written = queue[0];
                            }
                            //delete/move file

                            if (File.Exists(queue[0].FullName))
                            {
                                if (!SystemDataSource.UseFileBackup)
                                {
                                    Console.WriteLine("Deleting file: " + queue[0].FullName);
                                    File.Delete(queue[0].FullName);
                                    
                                }
                                else
                                {
                                    
                                    string name = job.ID.ToString() + ".job"; //Fix for not recognizing double jobs because names are not unique
                                    

                                    // A backup copy with the same job ID is replaced by the newer
                                    // file.
                                    if (File.Exists(Path.Combine(Settings.settings.jobFolder, name)))
                                    {
                                        File.Delete(Path.Combine(Settings.settings.jobFolder, name));
                                    }
                                    Console.WriteLine("moving file: " + queue[0].FullName + " --> " +
                                                              Path.Combine(Settings.settings.jobFolder, name));
                                    File.Move(queue[0].FullName, Path.Combine(Settings.settings.jobFolder, name));
                                  
                                }
                            }
                            lock (queue) queue.RemoveAt(0);
                            Console.WriteLine("dbmanager: added to DB");

                        }
                        catch (FileNotFoundException ex)
                        {
                            // A missing or locked file is not removed from the queue, so the loop
                            // retries the same head entry after a short pause until failedFinally
                            // gives up.
                            Thread.Sleep(100);
                            // Each retry of the head entry after a pause adds one to its count;
                            // after 21 failures the file is moved to failed and dropped from the
                            // queue.
                            if (failedFinally(queue[0].FullName))
                            {
                                //Log that we have made more than 20 attempts!
                                logError("FileNotFoundException at :" + queue[0].FullName + " - over 20 times!!");
                                logError(ex.ToString());
                                if (File.Exists(queue[0].FullName))
                                {
                                    // The file goes to dbcache/failed under its own name.
                                    moveToFailed(queue[0]);
                                  
                                }
                                // Removed even if the file no longer exists, so the loop moves on.
                                lock (queue) queue.RemoveAt(0);

                            }
                        }
                        // A file read while FileWorker still writes it (an XML error here, a
                        // sharing violation on Windows) is retried like a locked one.
                        catch (Exception exIO) when (exIO is IOException || exIO.InnerException is System.Xml.XmlException)
                        {
                            Thread.Sleep(100);
                            // Same retry rule as for a missing file: a 100 ms pause per attempt,
                            // up to the 21st failure.
                            if (failedFinally(queue[0].FullName))
                            {
                                //Log that we have made more than 20 attempts!
                                logError("FileNotFoundException at :" + queue[0].FullName + " - over 20 times!!");
                                logError(exIO.ToString());
                                if (File.Exists(queue[0].FullName))
                                {
                                    moveToFailed(queue[0]);
                                   
                                }
                                lock (queue) queue.RemoveAt(0);

                            }
                        }
                        catch (Exception ex)
                        {
                            // Any other error is not retried: the file is logged, moved aside and
                            // dropped at once.
                            logError(ex.ToString());
                            if (File.Exists(queue[0].FullName))
                            {
                                moveToFailed(queue[0]);
                                
                            }
                            lock (queue) queue.RemoveAt(0);
                            Console.WriteLine("dbmanager: failed - view error.txt");
                        }

                    }

                    //deletes
                    while (waitForDelete.Count > 0)
                    {
                        try
                        {
                            // A failed delete query is logged but not retried.
                            SystemDataSource.StartTransaction(waitForDelete[0]);
                        }
                        catch (Exception ex)
                        {
                            logError(ex.ToString());
                            Console.WriteLine("dbmanager: deleting failed - view error.txt");
                        }
                        finally
                        {
                            // Removal in finally drops the query whether or not its transaction
                            // succeeded, so one bad query cannot stall the loop.
                            lock (waitForDelete) waitForDelete.RemoveAt(0);
                        }
                    }
               
                  
                    // Reset only after both queues are empty; files queued during the run were
                    // picked up by the while condition.
                    queueRunning = false;
                }
                catch (Exception e)
                {
                    Console.WriteLine("dbmanager: error on transaction");
                    logError(e.ToString());
                    // Reset here as well, so that a later update or DeleteJob can start a new run.
                    queueRunning = false;
                }
            }
            else
            {
                Console.WriteLine("dbmanager: que still running");
            }

        }

        /// <summary>
        /// Moves a file to dbcache/failed, creating the folder and replacing an earlier failed
        /// file of that name.
        /// </summary>
        private static void moveToFailed(FileInfo file)
        {
            string failed = Path.Combine("dbcache", "failed");
            Directory.CreateDirectory(failed);
            // File.Delete does not throw when the file is absent, so this only clears an earlier
            // failed copy.
            File.Delete(Path.Combine(failed, file.Name));
            File.Move(file.FullName, Path.Combine(failed, file.Name));
        }

        private static void logError(string error)
        {
            // Each entry is one line with the local date and time in front of the message.
            File.AppendAllText(Path.Combine("dbcache", "errors.txt"), DateTime.Now.ToShortDateString() + ":" + DateTime.Now.ToLongTimeString() + " - " + error + Environment.NewLine);
        }
    }

}
