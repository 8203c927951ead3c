/*
 * Reads an XML template of group mappings, builds user sessions from it through LdapReader, logs
 * each user with a level prefix, and can back up and write a serialized user file and inject the
 * users into a running workflow. Main parses flags, then runs its stages in a fixed order: resolve
 * absolute paths, parse the template into the shared GroupMapping.Mappings, generate users, write
 * output, inject. Every message goes through Log into the shared LogLines buffer. StopThis writes
 * that buffer to a timestamped file and ends the process, so a failing stage never reaches the
 * stages after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LDAP;

namespace update
{
    class Program
    {
        /// <summary>
        /// Holds every line passed to Log during the run. StopThis writes the whole list to the log
        /// file at the end.
        /// </summary>
        static List<string> LogLines = new List<string>();
        /// <summary>
        /// Lines not starting with "--" are indented by three spaces so section headers stand out.
        /// For example, "Backup: True" is stored as "   Backup: True", and an empty string becomes
        /// three spaces.
        /// </summary>
        static void Log(string log) {
            if (!log.StartsWith("--"))
            {
                log = "   " + log;
            }
            Console.WriteLine(log);
            LogLines.Add(log);
        }

        static void Main(string[] args)
        {
            bool backup = false;
            bool inject = false;
            bool logs = true;
            bool nativeGuid = false;
            bool noDisableUsers = false;
            // Once any argument problem sets this, it is never cleared, and Main prints usage
            // instead of running.
            bool error = false;
            string templatePath = "";
            string outputPath = "";
            string userLvlFile = "";


            // Flags are matched case-insensitively. An unknown token starting with "-" is ignored,
            // while a bare token that is not the value of -o, -t or -l sets error.
            for (int i = 0; i < args.Length; i++)
            {
                string par = args[i];
                if (par.ToLower() == "-inject")
                {
                    inject = true;
                } else if (par.ToLower() == "-nolog")
                {
                    logs = false;
                } else if (par.ToLower() == "-backup")
                {
                    backup = true;
                } else if (par.ToLower() == "-d")
                {
                    noDisableUsers = true;
                } else if (par.ToLower() == "-n")
                {
                    nativeGuid = true;
                } else if (par.ToLower() == "-o")
                {
                    // The option consumes the next argument as its value. If there is none,
                    // parsing stops with error. A value starting with "-" still consumes that
                    // argument, so "-o -backup" sets error and -backup is never read as a flag.
                    i++;
                    if (i >= args.Length) { error = true; break; }
                    outputPath = args[i];
                    if (outputPath.StartsWith("-")) { error = true; }
                } else if (par.ToLower() == "-t")
                {
                    i++;
                    if (i >= args.Length) { error = true; break; }
                    templatePath = args[i];
                    if (templatePath.StartsWith("-")) { error = true; }
                } else if (par.ToLower() == "-l")
                {
                    i++;
                    if (i >= args.Length) { error = true; break; }
                    userLvlFile = args[i];
                    if (userLvlFile.StartsWith("-")) { error = true; }
                } else if (!par.ToLower().StartsWith("-"))
                {
                    error = true;
                }
            }
            // The template is required; without -t the usage is shown.
            if (templatePath == "") { error = true; }

            if (!error)
            {
                Log("-- Detected Parameters -------------");
                Log("");
                Log("Backup:          " + backup.ToString());
                Log("Inject:          " + inject.ToString());
                Log("Nativ Guid:      " + nativeGuid.ToString());
                Log("Logging:         " + logs.ToString());
                Log("Template Path:   " + templatePath);
                Log("Disabled Users:  " + noDisableUsers.ToString());
                Log("Outputfile:      " + outputPath);
                Log("UserLevel.xml    " + userLvlFile);
                Log("");
                // Must be set before GenerateFinalUsers so the chosen GUID form applies to every
                // generated user.
                LdapReader.UseNativeGuids = nativeGuid;
                Log("-- Get absolut path ----------------");
                try
                {
                    // An empty output path means no file is written and no backup is made further
                    // down.
                    if (outputPath != "")
                    {
                        outputPath = Path.GetFullPath(outputPath);
                        Log("Outputfile:      " + outputPath);
                    } else
                    {
                        Log("Outputfile:      no outputfile");
                    }

                    templatePath = Path.GetFullPath(templatePath);
                    Log("Template Path:   " + templatePath);
                } catch
                {
                    // An invalid template path makes Path.GetFullPath throw.
                    StopThis(logs);
                }
                Log("");
                Log("-- Parsing Templates ---------------");
                try
                {
                    string templatesText = File.ReadAllText(templatePath);
                    // Each later stage reads the mappings from this static list, so it must be
                    // filled before GenerateFinalUsers runs.
                    GroupMapping.Mappings = (List<GroupMapping>)XS.DeSerialize(typeof(List<GroupMapping>), templatesText);

                    // Each mapping's ldapPathsKvp entries are copied into LdapPaths keyed by path,
                    // and the logged count is the size of LdapPaths after copying. Any exception
                    // here is caught below and ends the run.
                    foreach (GroupMapping gm in GroupMapping.Mappings)
                    {
                        foreach (LdapLvl l in gm.ldapPathsKvp)
                        {
                            gm.LdapPaths.Add(l.path, l.lvl);
                        }
                        Log("Group: " + gm.GroupName + "(" + gm.LdapPaths.Count + " sources)");
                    }
                } catch (Exception ex)
                {
                    // The full exception goes only to the console, and the log file gets only the
                    // template path.
                    Console.WriteLine(ex.ToString());
                    Log("Error parsing: " + templatePath);
                    StopThis(logs);
                }

                Log("");
                Log("-- Create userfile ---------------");
                List<UserSession> users = new List<UserSession>();

                try
                {
                    // File.Exists is false for an empty path, so without -l nothing is loaded and
                    // the list below shows whatever UserLevel.levels already holds.
                    if (File.Exists(userLvlFile))
                    {
                        Log("Loading userlevels.xml");
                        UserLevel.load(userLvlFile);
                    }


                    Log("all existing userlevels");
                    foreach (UserLevel userLevel in UserLevel.levels)
                    {
                        Log(" + " + userLevel);
                    }

                    Log("GenerateFinalUseres for inject ");
                    users = LdapReader.GenerateFinalUsers(GroupMapping.Mappings, noDisableUsers);

                    Log("create Prefixes ");

                    // superUsers counts only "admin". watchUsers counts superuser, directuser,
                    // branchuser and disabled. Any other level gets "(C)" and counts only in
                    // userCount. Example: levels admin, branchuser and "x" log "Users: 3 (A:1 |
                    // S:1)".
                    int superUsers = 0;
                    int userCount = 0;
                    int watchUsers   = 0;
                    foreach (UserSession us in users)
                    {
                        string prefix = "";
                        if (us.UserLvl == "admin")
                        {
                            superUsers++;
                            prefix = "(A)";
                        } else if (us.UserLvl == "superuser")
                        {
                            watchUsers++;
                            prefix = "(S)";
                        } else if (us.UserLvl == "directuser")
                        {
                            watchUsers++;
                            prefix = "(D)";
                        } else if (us.UserLvl == "branchuser")
                        {
                            watchUsers++;
                            prefix = "(B)";
                        } else if (us.UserLvl == "disabled")
                        {
                            watchUsers++;
                            prefix = "(X)";
                        } else
                        {
                            prefix = "(C)";
                        }
                        userCount++;
                        Log(prefix + us.UserFullName);
                    }
                    Log("Users: " + userCount + " (A:" + superUsers + " | S:" + watchUsers + ")");
                    // Written as the server keeps its users (groups and domain included), as -inject sends them.
                    string serializedUsers = XS.Serialize(typeof(List<GalveRixLib.UserSession>), GalveRixLib.Helper.ConvertUserSessionList(users));

                    // A backup is made only when the output file already exists. It is moved, not
                    // copied, into a "backup" folder under the working directory and named by
                    // local time to the second. The new file is then written at the original path.
                    if (backup && File.Exists(outputPath) && outputPath != "")
                    {
                        Log("-- Creating backup -----------------");
                        if (!Directory.Exists("backup"))
                        {
                            Directory.CreateDirectory("backup");
                        }
                        File.Move(outputPath, Path.Combine("backup", DateTime.Now.ToString("yyyyMMddHHmmss") + ".usr"));
                    }

                    if (outputPath != "")
                    {
                        File.WriteAllText(outputPath, serializedUsers);
                    }

                }
                catch (Exception ex)
                {
                    Log("Error creating userfile: " + outputPath);
                    // Unlike the template stage, here the exception text is also kept in the log
                    // file.
                    Log(ex.ToString());
                    StopThis(logs);
                }

                // Injection needs both the -inject flag and at least one generated user. The
                // non-short-circuit & evaluates both sides.
                if (users.Count != 0 & inject)
                {
                    Log("-- Injecting to Workflow -----------------");
                    LdapReader.InjectToWorkFlow(users);
                }
                // A successful run also ends through StopThis, which exits the process.
                StopThis(logs);
            } else
            {
                Log("-- Error on update WorkFlow useres --------");
                Log("-- Accepted parameter ---------------------");
                Log("-t           TemplateFilePath");
                Log("-o           OutputfilePath");
                Log("-nolog       disables log");
                Log("-inject      imports user in running workflow");
                Log("-backup      creats backup if userfile arlready exits");
                // This waits for Enter so the usage text stays visible. StopThis(true) then writes
                // the log file even when -nolog was given.
                Console.ReadLine();
                StopThis(true);
            }
        }

        /// <summary>
        /// Builds Log/yyyyMMddHHmmss.txt under the working directory from the local time. The
        /// folder and file are created only when write is true, but the path is printed either way.
        /// Environment.Exit(0) means this method never returns, so no caller code after a call to
        /// it runs.
        /// </summary>
        static void StopThis(bool write)
        {
            Console.WriteLine("-- END--");
            string logfile = Path.Combine("Log", DateTime.Now.ToString("yyyyMMddHHmmss") + ".txt");
            logfile = logfile.Replace(':', '-');
            logfile = Path.GetFullPath(logfile);
            Console.WriteLine(logfile);
            if (!Directory.Exists("Log") & write)
            {
                Directory.CreateDirectory("Log");
            }
            if (write)
            {
                File.WriteAllLines(logfile, LogLines);
            }
            Environment.Exit(0);

        }
    }
}
