using System.ServiceModel;
using System.Threading.Tasks;

namespace WorkFlowService.WFLogNetTcp
{
    /// <summary>
    /// The log service the server reports to; its endpoint comes from the program's config.
    /// </summary>
    [ServiceContract(ConfigurationName = "WFLogNetTcp.ILogService")]
    public interface ILogService
    {
        [OperationContract]
        void AddNewLogInfo(string info);

        [OperationContract]
        void CheckConnection();
    }

    /// <summary>
    /// The asynchronous calls run the synchronous operations on the thread pool, one at a time on
    /// the client's channel, so a slow or missing log service never holds up the caller.
    /// </summary>
    public class LogServiceClient : ClientBase<ILogService>, ILogService
    {
        public void AddNewLogInfo(string info) { lock (this) Channel.AddNewLogInfo(info); }
        public void CheckConnection() { lock (this) Channel.CheckConnection(); }
        public Task AddNewLogInfoAsync(string info) => Task.Run(() => AddNewLogInfo(info));
        public Task CheckConnectionAsync() => Task.Run(() => CheckConnection());
    }
}
