using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml.Schema;

namespace GalveRixLib
{
    /// <summary>
    /// Writes the endpoint's WSDL as one document: the XML schemas it would import by URL are
    /// placed in its types section instead, for clients that cannot follow schema imports.
    /// </summary>
    public class FlatWsdl : IWsdlExportExtension, IEndpointBehavior
    {
        public void ExportContract(WsdlExporter exporter, WsdlContractConversionContext context) { }

        public void ExportEndpoint(WsdlExporter exporter, WsdlEndpointConversionContext context)
        {
            XmlSchemaSet generated = exporter.GeneratedXmlSchemas;
            foreach (System.Web.Services.Description.ServiceDescription wsdl in exporter.GeneratedWsdlDocuments)
            {
                List<XmlSchema> inline = new List<XmlSchema>();
                foreach (XmlSchema schema in wsdl.Types.Schemas)
                {
                    if (schema.Items.Count > 0)
                    {
                        inline.Add(schema);
                    }
                    AddImported(schema, generated, inline);
                }
                wsdl.Types.Schemas.Clear();
                foreach (XmlSchema schema in inline)
                {
                    wsdl.Types.Schemas.Add(schema);
                }
            }
        }

        private static void AddImported(XmlSchema schema, XmlSchemaSet generated, List<XmlSchema> inline)
        {
            foreach (XmlSchemaObject include in schema.Includes)
            {
                if (include is XmlSchemaImport import)
                {
                    import.SchemaLocation = null;
                    foreach (XmlSchema imported in generated.Schemas(import.Namespace))
                    {
                        if (!inline.Contains(imported))
                        {
                            inline.Add(imported);
                            AddImported(imported, generated, inline);
                        }
                    }
                }
            }
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }
        public void Validate(ServiceEndpoint endpoint) { }
    }
}
