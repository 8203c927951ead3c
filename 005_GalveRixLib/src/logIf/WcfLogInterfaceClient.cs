using System.ServiceModel;

namespace GalveRixLib.logIf
{
    /// <summary>
    /// gets the Log Interface. starting with sending logs
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]

    public class WcfLogInterfaceClient : System.ServiceModel.ClientBase<IWcfLogInterface>, IWcfLogInterface
    {

        public WcfLogInterfaceClient()
        {
        }

        public WcfLogInterfaceClient(string endpointConfigurationName) :
                base(endpointConfigurationName)
        {
        }

        public WcfLogInterfaceClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public WcfLogInterfaceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public WcfLogInterfaceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        public void LogString(string entry)
        {
            base.Channel.LogString(entry);
        }
    }
}
