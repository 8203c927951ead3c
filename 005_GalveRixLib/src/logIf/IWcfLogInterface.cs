using System.CodeDom.Compiler;
using System.ServiceModel;
using System.ServiceModel.Security;

namespace GalveRixLib.logIf
{
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(ConfigurationName = "logIf.IWcfLogInterface")]
    public interface IWcfLogInterface
    {
        [OperationContractAttribute(Action = "http://tempuri.org/IWcfLogInterface/LogString", ReplyAction = "http://tempuri.org/IWcfLogInterface/LogStringResponse")]
        void LogString(string entry);
    }
}
