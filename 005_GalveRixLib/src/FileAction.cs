/*
 * Runs file create, delete, move and copy requests one after another on a single background
 * thread. Add appends a request to a shared queue and starts the worker when none is running. The
 * worker repeatedly takes everything queued, runs it, and stops once it finds the queue empty. A
 * failing request is re-queued after a 200 ms pause until it has been retried three times; after
 * that the failure is written to the Windows event log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace GalveRixLib
{
    public class FileAction
    {
        public enum FileActionType
        {
            move = 0,
            delete = 1,
            create = 2,
            copy = 3,
            notSet = 4
        }

        /// <summary>
        /// Holds the last worker thread started; isWorking, not this field, decides whether Add
        /// starts another one.
        /// </summary>
        private static Thread FAThread;
        private static List<FileAction> queue = new List<FileAction>();
        /// <summary>
        /// True from startThread until the worker finds an empty queue while holding the queue
        /// lock; Add reads it under that same lock.
        /// </summary>
        public static bool isWorking = false;

        /// <summary>
        /// Retry count for this request. It starts at 0 and rises on each failure, so a request
        /// gets at most four attempts.
        /// </summary>
        private int secondTry;
        public FileActionType Action = FileActionType.notSet;
        public string Content = "";
        public string SourceFile = "";
        public string TargetFile = "";

        public static void Add(FileAction fa)
        {
            // The worker's check of an empty queue and its end are under the same lock, so an action
            // added meanwhile starts a new worker, and only one at a time.
            lock (queue)
            {
                queue.Add(fa);
                if (!isWorking)
                    startThread();
            }
        }

        /// <summary>
        /// The path goes into TargetFile, which the delete branch of Do reads; it may name a file
        /// or a directory.
        /// </summary>
        public static FileAction CreateFileDelete(string source)
        {
            return new FileAction { Action = FileActionType.delete, TargetFile = source };
        }

        public static FileAction CreateNewFile(string target, string content)
        {
            return new FileAction { Action = FileActionType.create, TargetFile = target, Content = content };
        }

        /// <summary>
        /// Called only from Add while the queue lock is held, so setting isWorking here cannot
        /// interleave with the worker clearing it.
        /// </summary>
        private static void startThread()
        {
            isWorking = true;
            FAThread = new Thread(Do);
            FAThread.IsBackground = true;
            FAThread.Start();
        }

        private static void Do()
        {
            List<FileAction> pending = new List<FileAction>();
            // The loop ends after the empty-queue branch clears isWorking, because continue
            // returns straight to this check.
            while (isWorking)
            {
                pending.Clear();
                lock (queue)
                {
                    // Taking a snapshot and clearing the queue lets Add keep appending while this
                    // batch runs outside the lock; those additions, retries included, form the
                    // next batch.
                    pending.AddRange(queue);
                    queue.Clear();
                    if (pending.Count == 0)
                    {
                        isWorking = false;
                        continue;
                    }
                }
                foreach (var fa in pending)
                {
                    try
                    {
                        switch (fa.Action)
                        {
                            case FileActionType.create:
                                File.WriteAllText(fa.TargetFile, fa.Content, Encoding.UTF8);
                                break;
                            // Removes a file and also a directory at that path, the directory
                            // recursively with its contents; a path that is neither is passed over
                            // without error.
                            case FileActionType.delete:
                                if (File.Exists(fa.TargetFile))
                                    File.Delete(fa.TargetFile);
                                if (Directory.Exists(fa.TargetFile))
                                    Directory.Delete(fa.TargetFile, true);
                                break;
                            case FileActionType.move:
                                File.Move(fa.SourceFile, fa.TargetFile);
                                break;
                            // File.Copy without overwrite throws when the target exists, which
                            // sends the request down the retry path.
                            case FileActionType.copy:
                                File.Copy(fa.SourceFile, fa.TargetFile);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("[FA]Error writing File " + fa.TargetFile);
                        // Example: the attempts with secondTry 0, 1 and 2 fail and are re-queued,
                        // and the attempt at 3 fails and is logged instead. The 200 ms sleep runs
                        // on the worker, so it delays the rest of the batch, and the retried
                        // request runs after everything already in this batch.
                        if (fa.secondTry < 3)
                        {
                            Console.WriteLine("[FA]Error writing File - wait 200ms - try#" + fa.secondTry.ToString());
                            Thread.Sleep(200);
                            fa.secondTry++;
                            Add(fa);
                        }
                        else
                        {
                            Console.WriteLine("[FA]Try NOT ANYMORE File " + fa.TargetFile);
                            try
                            {
                                // Any error while writing the event-log entry is swallowed, so the
                                // worker carries on with the batch.
                                using (EventLog log = new EventLog("Workflow.Protal"))
                                {
                                    log.Source = "Workflow.Protal";
                                    log.WriteEntry("Cant write file " + fa.TargetFile + " in 3 trys", EventLogEntryType.Error, 24, 1);
                                }
                            }
                            catch { }
                        }
                        if (ex is ThreadAbortException)
                            break;
                    }
                }
            }
        }
    }
}
