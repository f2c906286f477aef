/*
 * Replaces each operation's default data contract serializer behavior with one whose serializers
 * also know the types listed on the operation itself. ApplyTo has to run on a contract before the
 * channel factory or service host that uses it opens. ServiceWrapper and KNmSuperWCF.Abrir both
 * call it for that reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    // Mono's WCF ignores an operation's [ServiceKnownType] on synchronous operations: this serializer
    // behavior hands the operation's own KnownTypes to each serializer it creates.
    public class KnownTypesSerializerBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operation;

        public KnownTypesSerializerBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // Union joins the known types passed in for the contract with the operation's own list
            // and drops the types found in both.
            return new DataContractSerializer(type, name, ns, knownTypes.Union(operation.KnownTypes));
        }

        public static void ApplyTo(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                // Removing the default first leaves this class as the only serializer behavior on
                // the operation.
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesSerializerBehavior(operation));
            }
        }
    }
}
