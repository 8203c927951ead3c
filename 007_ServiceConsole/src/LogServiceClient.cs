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

        [OperationContract(Action = "http://tempuri.org/ILogService/AddNewLogInfo", ReplyAction = "http://tempuri.org/ILogService/AddNewLogInfoResponse")]
        Task AddNewLogInfoAsync(string info);

        [OperationContract(Action = "http://tempuri.org/ILogService/CheckConnection", ReplyAction = "http://tempuri.org/ILogService/CheckConnectionResponse")]
        Task CheckConnectionAsync();
    }

    public class LogServiceClient : ClientBase<ILogService>, ILogService
    {
        public void AddNewLogInfo(string info) => Channel.AddNewLogInfo(info);
        public void CheckConnection() => Channel.CheckConnection();
        public Task AddNewLogInfoAsync(string info) => Channel.AddNewLogInfoAsync(info);
        public Task CheckConnectionAsync() => Channel.CheckConnectionAsync();
    }
}
