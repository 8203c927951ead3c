using GalveRixLib;
using LDAP.Models;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceProcess;

namespace ServiceConsole
{
    /// <summary>
    /// The Windows service "Workflow.Portal": starts the server as the console does and shuts it
    /// down on stop.
    /// </summary>
    public class WorkflowService : ServiceBase
    {
        public WorkflowService()
        {
            ServiceName = "Workflow.Portal";
        }

        protected override void OnStart(string[] args)
        {
            Core.Init();
        }

        protected override void OnStop()
        {
            Core.ShutDownService();
        }
    }

    [ServiceContract]
    public interface IDiag
    {
        [OperationContract]
        bool IsRunning();

        [OperationContract]
        List<string> occueredErrors();

        [OperationContract]
        void Restart();
    }

    /// <summary>
    /// The cross-domain policy on port 80 (only when a file ForcePolicy exists).
    /// </summary>
    [ServiceContract]
    public interface IPolicyHttp
    {
        [OperationContract, WebGet(UriTemplate = "/clientaccesspolicy.xml")]
        Stream GetSilverlightPolicy();
    }

    public class PolicyService : IPolicyHttp
    {
        public Stream GetSilverlightPolicy()
        {
            return SSOFileServer.Send(Core.ClientAccess, "text/xml");
        }
    }

    /// <summary>
    /// The pages and files of the web and Silverlight clients, on FrontEndListenPort.
    /// </summary>
    [ServiceContract]
    public interface IFileService
    {
        [OperationContract, WebGet(UriTemplate = "/WorkFlow.html")]
        Stream GetHTMLPage();

        [OperationContract, WebGet(UriTemplate = "/status.html")]
        Stream GetStatusPage();

        [OperationContract, WebGet(UriTemplate = "/LogOff.html")]
        Stream GetLogOffPage();

        [OperationContract, WebGet(UriTemplate = "/clientaccesspolicy.xml")]
        Stream GetClientAccessPolicy();

        [OperationContract, WebGet(UriTemplate = "/wplog.ico")]
        Stream GetIcon();

        [OperationContract, WebGet(UriTemplate = "/SplashScreen.xaml")]
        Stream GetSplashScreen();

        [OperationContract, WebGet(UriTemplate = "/EWorkFlow.xap")]
        Stream GetXAP();
    }

    public class SSOFileServer : IFileService
    {
        internal static Stream Send(Stream content, string contentType)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = contentType;
            return content;
        }

        public Stream GetHTMLPage() => Send(Core.HTMLPage, "text/html; charset=UTF-8");
        public Stream GetStatusPage() => Send(Core.StatusPage, "text/html; charset=UTF-8");
        public Stream GetLogOffPage() => Send(Core.LogOffPage, "text/html; charset=UTF-8");
        public Stream GetClientAccessPolicy() => Send(Core.ClientAccess, "text/xml");
        public Stream GetIcon() => Send(Core.Icon, "image/x-icon");
        public Stream GetSplashScreen() => Send(Core.SplashScreen, "application/xaml+xml");

        /// <summary>
        /// The Silverlight package with this server's addresses filled in, for the host the
        /// client asked.
        /// </summary>
        public Stream GetXAP()
        {
            string host = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.RequestUri.Host;
            return Send(Core.NewXAP(host), "application/x-silverlight-app");
        }
    }

    /// <summary>
    /// Checks a directory password by binding as the user to the directory configured for the
    /// domain (cfg/LDAPPaths.json, matched by LDAPDomain or LDAPName, else the first one).
    /// </summary>
    public static class SimpleWfAdGear
    {
        public static bool Login(string sAMAccountName, string plainPassword, string domainServerName)
        {
            if (string.IsNullOrEmpty(plainPassword))
            {
                return false;
            }
            LDAPPaths directory = Core.LDAPPaths.Find(x => string.Equals(x.LDAPDomain, domainServerName, StringComparison.OrdinalIgnoreCase) || string.Equals(x.LDAPName, domainServerName, StringComparison.OrdinalIgnoreCase))
                ?? (Core.LDAPPaths.Count > 0 ? Core.LDAPPaths[0] : null);
            if (directory == null || string.IsNullOrEmpty(directory.LDAPPath))
            {
                return false;
            }
            string account = string.IsNullOrEmpty(directory.LDAPDomain) ? sAMAccountName : directory.LDAPDomain + "\\" + sAMAccountName;
            try
            {
                using (DirectoryEntry entry = new DirectoryEntry(directory.LDAPPath, account, plainPassword))
                {
                    entry.RefreshCache(new[] { "cn" });
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
