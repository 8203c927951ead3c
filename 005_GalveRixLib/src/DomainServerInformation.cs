/*
 * Holds a static, shared registry of domain servers, each a name with its address, and returns the
 * address of the first server whose name matches exactly, or an empty string when none does.
 */
using Newtonsoft.Json;
using Novell.Directory.Ldap;
using System.Collections.Generic;
using System.DirectoryServices;

namespace GalveRixLib
{
    public class DomainServerInformation
    {

        public string ServerAddress = "";
        public string ServerName = "";
        public static List<DomainServerInformation> Servers = new List<DomainServerInformation>();
        public static string GetServerAddress(string srvName)
        {
            foreach (var item in Servers)
            {
                if (item.ServerName == srvName)
                {
                    return item.ServerAddress;
                }
            }
            return "";
        }
    }
}
