/*
 * Sets up the database connection for the workflow system from a console session. It loads the
 * settings from cfg/sql.config if that file deserializes, and otherwise prompts for them. It shows
 * the values, tests the connection and repeats until the user keeps them. It then asks in turn
 * whether to save the settings back to the same file, whether to run the SQL script with the table
 * prefix substituted, and whether to convert tasks. Every step works on the one SystemDataSource
 * instance built at the start.
 */
using System;
using System.IO;
using GalveRixLib;
using GalveRixLib.DataSources;

using DBManager;


namespace DBCreationTool
{

    class Program
    {

        static void Main(string[] args)
        {

            // Every branch below assigns sds before it is used, and it carries the connection
            // settings into each later step.
            SystemDataSource sds;

            // Both paths are relative, so they resolve against the current working directory, not
            // the executable's folder.
            string settingsFile       = Path.Combine("cfg","sql.config");
            string dbScriptFile       = Path.Combine("cfg", "workFlowDB.sql");

            string db_name = "";
            string server = "";
            string user = "";
            string passwd = "";
            string prefix = "";

            bool exit = false;
            bool proceed = false;
            // Only true when the settings file deserialized, and it lets the first pass of the
            // loop below skip the prompts.
            bool loaded = false;


            if (File.Exists(settingsFile))
            {
                try
                {
                    // Any read or deserialize failure falls back to an empty source with loaded
                    // false, so the user is asked for every value instead.
                    sds = (SystemDataSource)XSerializer.DeSerialize(typeof(SystemDataSource), File.ReadAllText(settingsFile));
                    loaded = true;

                }
                catch
                {
                    sds = new SystemDataSource();
                    loaded = false;
                }
                
            }
            else
            {
                sds = new SystemDataSource();
                loaded = false;
            }

            // Each pass gathers or reuses the parameters, prints them, tests the connection and
            // then asks whether to change them; answering "y" runs another pass.
            while (!proceed)
            {
                exit = false;

                if (!loaded)
                {
                    Console.WriteLine("Enter server address:[localhost]");
                    server = Console.ReadLine();
                    // An empty answer takes the bracketed default; the prefix and the password
                    // have no default, so an empty answer stays empty.
                    if (server == "") server = "localhost";
                    Console.WriteLine("Enter database name:[WorkFlowDB]");
                    db_name = Console.ReadLine();
                    if (db_name == "") db_name = "WorkFlowDB";
                    Console.WriteLine("Enter tabel prefix:");
                    prefix = Console.ReadLine();
                    Console.WriteLine("Enter user name:[SA]");
                    user = Console.ReadLine();
                    if (user == "") user = "SA";
                    Console.WriteLine("Enter password:");
                    passwd = Console.ReadLine();

                    sds.DataBaseName = db_name;
                    // The password is stored in the form returned by DataSource.EncodeTo64, and
                    // that same form is printed below and written to the settings file.
                    sds.Password = DataSource.EncodeTo64(passwd);
                    sds.ServerAddress = server;
                    sds.TablePrefix = prefix;
                    sds.UserID = user;
                }
                else
                {
                    // Clearing loaded means the loaded values are shown only once; if the user
                    // chooses to change them, the next pass prompts for every value.
                    loaded = false;
                }

                Console.WriteLine("");
                Console.WriteLine("check connection parameter: ");
                Console.WriteLine("");
                Console.WriteLine("server:     "+sds.ServerAddress);
                Console.WriteLine("database:   "+sds.DataBaseName);
                Console.WriteLine("prefix:     "+sds.TablePrefix);
                Console.WriteLine("username:   "+sds.UserID);
                Console.WriteLine("password:   "+sds.Password);

                Console.WriteLine("");
                Console.WriteLine("test connection ... ");
                // TestConnection is static and takes no arguments, so sds is not handed to it
                // here.
                SystemDataSource.TestConnection();
                Console.WriteLine("");

                // The question is asked again until the answer is "y", "n" or empty, with case
                // ignored; an empty answer keeps the parameters.
                while (!exit)
                {
                    Console.WriteLine("Change parameter? (y/n) [n]");
                    string inp = Console.ReadLine();

                    if (inp.ToLower() == "y")
                    {
                        exit = true;
                        proceed = false;

                    }
                    else if (inp.ToLower()=="n"||inp=="")
                    {
                        exit = true;
                        proceed = true;
                    }
                } 
            }

            //save to file

            exit = false;
            proceed = false;
            while (!exit)
            {
                Console.WriteLine("Save this to File? (y/n) [y]");
                string inp = Console.ReadLine();
                // Here an empty answer means yes, unlike the other questions, where it means no.
                if (inp.ToLower() == "y"||inp == "")
                {
                    exit = true;
                    proceed = true;

                }else if (inp.ToLower() == "n")
                {
                    exit = true;
                    proceed = false;
                    
                }
            }

            if(proceed)
            {
                // This overwrites the settings file, so the next run loads these values and skips
                // the prompts on its first pass.
                File.WriteAllText(settingsFile, XSerializer.Serialize(typeof(SystemDataSource), sds));
            }

            //create DB
            exit = false;
            proceed = false;
            while (!exit)
            {
                Console.WriteLine("Create database? (y/n) [n]");
                string inp = Console.ReadLine();

                if (inp.ToLower() == "y")
                {
                    exit = true;
                    proceed = true;

                }
                else if (inp.ToLower() == "n" || inp == "")
                {
                    exit = true;
                    proceed = false;
                }
            }

            if (proceed)
            {
                // For example, with the prefix "wf_" every "[DB_PREFIX]" in the script becomes
                // "wf_", and with an empty prefix the placeholder is simply removed.
                SystemDataSource.CreateDB(File.ReadAllText(dbScriptFile).Replace("[DB_PREFIX]",sds.TablePrefix));
            }

            //convert files
            exit = false;
            proceed = false;
            while (!exit)
            {
                Console.WriteLine("Convert Tasks in Database? (y/n) [n]");
                string inp = Console.ReadLine();

                if (inp.ToLower() == "y")
                {
                    exit = true;
                    proceed = true;

                }
                else if (inp.ToLower() == "n" || inp == "")
                {
                    exit = true;
                    proceed = false;
                }
            }

            // Runs whether or not conversion was chosen, so the manager receives sds on every run.
            DataBaseManager.Init(sds);

            if (proceed)
            {
                // "ENG" and "GER" each pick a language and a missing key falls back to GER; any
                // other value skips LNG.Init.
                if (Settings.SetDict.ContainsKey("Language"))
                {
                    if (Settings.SetDict["Language"] == "ENG")
                    {
                        LNG.Init(LNG.lng.ENG);
                    }
                    else if (Settings.SetDict["Language"] == "GER")
                    {
                        LNG.Init(LNG.lng.GER);
                    }
                }
                else
                {
                    LNG.Init(LNG.lng.GER);
                }

                // Set before ReadSettings and ReadJobs, so both of those calls run with
                // ConvertMode on.
                SystemDataSource.ConvertMode = true;

                Settings.ReadSettings();
                FileWorker.ReadJobs(true);
            }

            Console.WriteLine("finished. Press any key ...");
            // Blocks until there is console input, so the window stays open after the final
            // message.
            Console.Read();
        }
    }
}
