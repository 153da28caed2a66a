/*
 * Puts a text into the WSDL as the documentation of the contract operation it is attached to.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace ZalnoTo.lanteTor
{
    /// <summary>
    /// Restricted to methods: WCF adds an IOperationBehavior attribute found on an operation method
    /// to that operation's Behaviors, which is where ExportContract looks for this instance.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class WsdlDocumentationAttribute : Attribute, IOperationBehavior, IWsdlExportExtension
    {
        private readonly string _text;

        public WsdlDocumentationAttribute(string text)
        {
            _text = text;
        }

        /// <summary>
        /// Runs when the contract is exported to WSDL; comparing each operation's behaviors with
        /// this very instance sets _text only on the operation that carries the attribute.
        /// </summary>
        public void ExportContract(WsdlExporter exporter, WsdlContractConversionContext context)
        {
            foreach (OperationDescription operation in context.Contract.Operations)
            {
                if (operation.Behaviors.Contains(this))
                    context.GetOperation(operation).Documentation = _text;
            }
        }

        public void ExportEndpoint(WsdlExporter exporter, WsdlEndpointConversionContext context)
        {
        }

        /// <summary>
        /// The runtime hooks stay empty, so the attribute changes only the exported description.
        /// </summary>
        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
        }

        public void Validate(OperationDescription operationDescription)
        {
        }
    }
}
