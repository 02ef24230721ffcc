using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Mono's message formatter leaves out an operation's known types on synchronous operations,
    /// so object[] inside an object parameter fails to serialize. This behavior hands the
    /// serializer the operation's own known types; under the .NET Framework it changes nothing.
    /// </summary>
    public class OperationKnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operation;

        public OperationKnownTypesBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, operation.KnownTypes);
        }

        public static void Apply(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new OperationKnownTypesBehavior(operation));
            }
        }
    }
}
