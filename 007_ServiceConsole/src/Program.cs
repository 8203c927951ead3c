/*
 * Runs the workflow host either as a Windows service or, when the first argument is "exe", as a
 * console process driven by typed commands. In console mode Core.Init starts the host, and a
 * command loop works on Core.onlineUsers to list, kick or message connected clients. It keeps
 * reading commands until "shutdown" stops the service and leaves Main. ProjectInstaller registers
 * the service to start automatically under LocalSystem.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using LDAP;
using GalveRixLib;

namespace ServiceConsole
{
    class Program
    {
        /// <summary>
        /// Set only by Main; Core keeps a separate isService field of its own.
        /// </summary>
        public static bool isService = true;
        
        static void Main(string[] args)
        {
            isService = true;
            // With no arguments args[0] throws and the exception is swallowed, so service mode is
            // the default; only an exact, case-sensitive "exe" selects console mode.
            try {
                if (args[0] == "exe")
                {
                    isService = false;
                }
            }
            catch {}

            if (isService)
            {
                // A service starts with the system directory as its current directory, so it is
                // moved to the executable's folder, against which relative paths such as
                // cfg/LDAPPaths.json resolve.
                Environment.CurrentDirectory = System.AppDomain.CurrentDomain.BaseDirectory;
                ServiceBase[] ServicesToRun = new ServiceBase[] { new WorkflowService() };
                ServiceBase.Run(ServicesToRun);
            }
            else
            {
                // For use in the Exe
                Core.Init();

                while (true)
                {
                    string command = Console.ReadLine();
                    // Commands are matched on the lowercased input, but arguments are cut from the
                    // original text, so names and messages keep their case.
                    if (command.ToLower() == "list users")
                    {
                        foreach (Guid g in Core.onlineUsers.Keys)
                            Console.WriteLine(" - " + UserManagement.GetWFUserByGuid(g).sAMAccountName + "  (" + UserManagement.GetWFUserByGuid(g).UserFullName + ")");
                    }
                    else if (command.ToLower().StartsWith("kick"))
                    {
                        // Skips the five characters of "kick ": "kick all" gives "all", "kick
                        // user1" gives "user1", and a bare "kick" gives an empty name.
                        string username = command.Length > 5 ? command.Substring(5) : "";
                        if (username == "all")
                        {
                            foreach (IClient iclient in Core.onlineUsers.Values)
                                try
                                {
                                    iclient.Kick("disconnected by admin");
                                    Console.WriteLine("all useres disceonnected");
                                }
                                catch
                                {
                                    Console.WriteLine("error - try again in a few seconds");
                                }
                        }
                        else
                        {
                            try
                            {
                                // Any exception from the lookup or from Kick, including a user who
                                // is not in onlineUsers, is reported with the same message.
                                Guid key = UserManagement.getUserBysAMAccountName(username);
                                Core.onlineUsers[key].Kick("disconnected by admin");
                                Console.WriteLine(username + "disconnected");
                            }
                            catch
                            {
                                Console.WriteLine("user not found or not connected");
                            }
                        }
                    }
                    else if (command.ToLower().StartsWith("msg"))
                    {
                        // Skips the four characters of "msg ", so "msg hello" sends "hello"; a
                        // failure for one client is reported and the remaining clients are still
                        // messaged.
                        string message = command.Length > 4 ? command.Substring(4) : "";
                        foreach (IClient client in Core.onlineUsers.Values)
                            try
                            {
                                client.Message(message);
                            }
                            catch
                            {
                                Console.WriteLine("error - try again in a few seconds");
                            }
                    }
                    else if (command.ToLower() == "shutdown")
                    {
                        Core.ShutDownService();
                        break;
                    }
                    else if (command.ToLower() == "restart")
                    {

                        // Stops the service and initialises it again within the same process,
                        // after which the loop keeps reading commands.
                        Core.ShutDownService();
                        Core.Init();
                    }
                    else if (command.ToLower() == "help")
                    {
                        Console.WriteLine("possible commands:");
                        Console.WriteLine("  list users                - lists all current connected users");
                        Console.WriteLine("  kick [sAMAccountName]     - disconnect user by sAMAccountName");
                        Console.WriteLine("  kick all                  - disconnect all users ");
                        Console.WriteLine("  shutdown                  - shutdown service");
                        Console.WriteLine("  msg [message]             - sends a mesasge to all clients");
                        Console.WriteLine("  help                      - shows possible commands");
                    }
                    else
                    {
                        Console.WriteLine("syntax error - typ help to show available commands");
                    }
                }
            }
        }
    }
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;
        private System.ComponentModel.IContainer components = null;
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        /// <summary>
        /// components is never assigned in this class, so only the base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Because the service runs as LocalSystem, Username and Password stay null; the service is
        /// named "Workflow.Portal" and starts automatically.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.ServiceName = "Workflow.Portal";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});

        }

    }
}
