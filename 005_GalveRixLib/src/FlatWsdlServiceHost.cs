/*
 * Provides a WCF service host, and a factory that creates it, that adds a FlatWsdl behavior to
 * every endpoint once the host's configuration has been applied.
 */
using System;

using System.Web.Services;
using System.ComponentModel;

using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Configuration;


namespace GalveRixLib
{
    public sealed class FlatWsdlServiceHostFactory : ServiceHostFactory
    {
        /// <summary>
        /// Delegates to the base factory, which resolves the service type and then calls the Type
        /// overload below, so hosts built from a constructor string are FlatWsdlServiceHost too.
        /// </summary>
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses)
        {
            return base.CreateServiceHost(constructorString, baseAddresses);
        }

        protected override ServiceHost CreateServiceHost(Type serviceType, Uri[] baseAddresses)
        {
            return new FlatWsdlServiceHost(serviceType, baseAddresses);
        }
    }

    public class FlatWsdlServiceHost : ServiceHost
    {
        public FlatWsdlServiceHost() { }

        public FlatWsdlServiceHost(Type serviceType, params Uri[] baseAddresses) : base(serviceType, baseAddresses) { }

        public FlatWsdlServiceHost(object singeltonInstance, params Uri[] baseAddresses) : base(singeltonInstance, baseAddresses) { }

        protected override void ApplyConfiguration()
        {
            // Runs first so that endpoints declared in configuration exist before behaviors are
            // added to them.
            base.ApplyConfiguration();

            InjectFlatWsdlExtension();
        }

        void InjectFlatWsdlExtension()
        {
          foreach(var endpoint in  this.Description.Endpoints)
             endpoint.Behaviors.Add(new FlatWsdl());
        }
    }
}
