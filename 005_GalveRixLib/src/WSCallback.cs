/*
 * Keeps one static WebSocket client to a local server that reports user logins and logouts.
 * StartSocket discards any previous socket and connects a new one. On open the client registers
 * with a REG_CLIENT message, and each close schedules a reconnect. Each incoming message is a user
 * Guid followed by a command: ADD_USER and DEL_USER update OnlineUsers and the session's Online
 * flag, which is then copied onto matching UserInfo entries.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using WebSocketSharp;

namespace GalveRixLib
{
    public class wsCallback
    {
        /// <summary>
        /// Created unconnected at type load. StartSocket replaces it and must run before any
        /// messages arrive.
        /// </summary>
        private static WebSocket ws = new WebSocket("ws://localhost:9700/");

        /// <summary>
        /// Set to "open" by Ws_OnOpen and never reset here, so it shows whether a connection has
        /// ever opened.
        /// </summary>
        public static string socketStatus;
        /// <summary>
        /// Holds the WFUser instances of users currently online. Adds and removes happen under
        /// lock(OnlineUsers).
        /// </summary>
        public static List<UserSession> OnlineUsers = new List<UserSession>();

        public static void SendCallback(string msg)
        {
            try
            {
                // Any exception from Send is printed, and the message is dropped without a retry.
                ws.Send(msg);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        public static void StartSocket()
        {
            try
            {
                // Handlers are detached before Close so that closing the old socket does not fire
                // Ws_OnClose and schedule another reconnect.
                ws.OnMessage -= Ws_OnMessage;
                ws.OnClose -= Ws_OnClose;
                ws.OnOpen -= Ws_OnOpen;
                ws.Close();
            }
            finally
            {
                // Runs even if Close throws, so a new socket is always created and connected.
                ws = new WebSocket("ws://localhost:9700/");
                ws.OnOpen += Ws_OnOpen;
                ws.OnClose += Ws_OnClose;
                ws.OnMessage += Ws_OnMessage;
                ws.Connect();
            }
        }

        private static void Ws_OnMessage(object sender, MessageEventArgs messageContent)
        {
            UserSession us = null;
            string command = null;
            try
            {
                // The first 36 characters must be a hyphenated Guid and the rest is the command,
                // e.g. the Guid text followed by "ADD_USER". A short message, bad Guid or unknown
                // user throws here or on the next line and ends in the catch.
                us = UserManagement.GetWFUserByGuid(Guid.Parse(messageContent.Data.Substring(0, 36)));
                // Replace strips every occurrence of the lowercase Guid text. A Guid sent in
                // uppercase stays in the command, which then falls to the invalid branch.
                command = messageContent.Data.Replace(us.userGuid.ToString(), "");
                if (command == "ADD_USER")
                {
                    Console.Write($"{DateTime.Now} User {us.UserFullName} trying logging IN ... ");
                    lock (OnlineUsers)
                    {
                        // Contains compares by reference, since UserSession defines no Equals.
                        // Both branches use the instance from WFUser, so the same user always
                        // matches.
                        if (!OnlineUsers.Contains(us))
                        {
                            us.Online = true;
                            OnlineUsers.Add(us);
                            Console.WriteLine("ok!");
                        }
                        else
                        {
                            Console.WriteLine("but is already online");
                            us.Online = true;
                        }
                    }
                }
                else if (command == "DEL_USER")
                {
                    lock (OnlineUsers)
                    {
                        Console.Write($"{DateTime.Now} User {us.UserFullName} trying logging OUT ... ");
                        if (OnlineUsers.Contains(us))
                        {
                            us.Online = false;
                            OnlineUsers.Remove(us);
                            Console.WriteLine("ok!");
                        }
                        else
                        {
                            Console.WriteLine("but wasnt online anyway!");
                            us.Online = false;
                        }
                    }
                }
                else
                {
                    Console.WriteLine($"{DateTime.Now} SOCKET_MSG: invalid type: {command}");
                }
                // Copies the session's Online flag to every UserInfo with the same Guid. This also
                // runs for an unknown command, where the flag is unchanged.
                foreach(UserInfo ui in UserInfo.GetAllUserInfo)
                {
                    if(us.userGuid == Guid.Parse(ui.ID))
                    {
                        ui.Online = us.Online;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"{DateTime.Now} SOCKET_MSG: {messageContent} failed");
                Console.WriteLine(ex.ToString());
            }
        }

        private static void Ws_OnOpen(object sender, EventArgs e)
        {
            socketStatus = "open";
            Console.WriteLine($"{DateTime.Now} Socket Online");
            // Registers with the command first and Guid.Empty's text after it, the reverse of the
            // order in incoming messages.
            ws.Send("REG_CLIENT" + Guid.Empty.ToString());
        }

        private static void Ws_OnClose(object sender, EventArgs e)
        {
            // Every close reconnects a second later on the thread pool, so a server that is down
            // is retried without spinning or nesting each try in the one before.
            System.Threading.Tasks.Task.Delay(1000).ContinueWith(t => StartSocket());
        }

        public static string GetSocketStatus()
        {
            return socketStatus;
        }

    }
}
