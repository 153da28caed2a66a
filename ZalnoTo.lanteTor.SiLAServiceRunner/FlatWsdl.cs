/*
 * Endpoint behaviour that puts the exported schemas inline into the WSDL documents instead of
 * importing them from separate ?xsd= addresses. Mono's WSDL exporter calls the export extensions
 * of the contract's behaviours only, so the behaviour also adds itself to its endpoint's contract.
 */
using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml.Schema;
using WsdlDescription = System.Web.Services.Description.ServiceDescription;

namespace ZalnoTo.lanteTor.SiLAServiceRunner
{
    /// <summary>
    /// Only ExportEndpoint and the endpoint form of ApplyDispatchBehavior do any work. Every other
    /// member is an empty implementation the three interfaces require.
    /// </summary>
    public class FlatWsdl : IWsdlExportExtension, IEndpointBehavior, IContractBehavior
    {
        public void ExportContract(WsdlExporter exporter, WsdlContractConversionContext context)
        {
        }

        public void ExportEndpoint(WsdlExporter exporter, WsdlEndpointConversionContext context)
        {
            // The exporter's whole set of generated schemas. Each imported namespace is looked up
            // in it.
            XmlSchemaSet schemaSet = exporter.GeneratedXmlSchemas;
            // In each WSDL document, the schemas it carries are replaced by the schemas they
            // import, followed transitively. Example: a types section holding one schema that
            // imports namespaces A and B ends up holding the schemas of A and B and whatever those
            // import.
            foreach (WsdlDescription wsdl in exporter.GeneratedWsdlDocuments)
            {
                var schemas = new List<XmlSchema>();
                foreach (XmlSchema schema in wsdl.Types.Schemas)
                    AddImportedSchemas(schema, schemaSet, schemas);

                // Cleared only after the walk above, since that loop enumerates this same
                // collection.
                wsdl.Types.Schemas.Clear();
                foreach (XmlSchema schema in schemas)
                    wsdl.Types.Schemas.Add(schema);
            }
        }

        /// <summary>
        /// Collects the schemas a schema imports, and theirs, dropping the import locations.
        /// </summary>
        private static void AddImportedSchemas(XmlSchema schema, XmlSchemaSet schemaSet, List<XmlSchema> schemas)
        {
            foreach (XmlSchemaObject include in schema.Includes)
            {
                var import = include as XmlSchemaImport;
                if (import == null) continue;
                import.SchemaLocation = null;
                // Schemas(namespace) may return several schemas for one namespace, and each one is
                // added and walked.
                foreach (XmlSchema imported in schemaSet.Schemas(import.Namespace))
                {
                    // The Contains check keeps each schema once and stops the recursion when
                    // imports form a cycle.
                    if (schemas.Contains(imported)) continue;
                    schemas.Add(imported);
                    AddImportedSchemas(imported, schemaSet, schemas);
                }
            }
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // Contains looks up by type, so when several endpoints share a contract, only the
            // first one to be applied adds an instance.
            if (!endpoint.Contract.Behaviors.Contains(typeof(FlatWsdl)))
                endpoint.Contract.Behaviors.Add(this);
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public void AddBindingParameters(ContractDescription contractDescription, ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, DispatchRuntime dispatchRuntime)
        {
        }

        public void Validate(ContractDescription contractDescription, ServiceEndpoint endpoint)
        {
        }
    }
}
