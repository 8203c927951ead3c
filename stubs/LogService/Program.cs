// Stand-in for the log service the workflow server reports to (WFLogNetTcp.ILogService): it
// listens on net.tcp://localhost:8010/LogService and records every line it receives, on the
// console and in wf-log-service.log in the temp folder.
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;

namespace LogService
{
    [ServiceContract]
    public interface ILogService
    {
        [OperationContract]
        void AddNewLogInfo(string info);

        [OperationContract]
        void CheckConnection();
    }

    public class LogService : ILogService
    {
        static readonly object file = new object();
        static readonly string path = Path.Combine(Path.GetTempPath(), "wf-log-service.log");

        public void AddNewLogInfo(string info)
        {
            Console.WriteLine(info);
            lock (file) File.AppendAllText(path, DateTime.Now.ToString("s") + " " + info + Environment.NewLine);
        }

        public void CheckConnection() { }
    }

    class Program
    {
        static void Main()
        {
            var host = new ServiceHost(typeof(LogService), new Uri("net.tcp://localhost:8010/LogService"));
            host.AddServiceEndpoint(typeof(ILogService), new NetTcpBinding(SecurityMode.None), "");
            host.Open();
            Console.WriteLine("log service stand-in on net.tcp://localhost:8010/LogService");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
