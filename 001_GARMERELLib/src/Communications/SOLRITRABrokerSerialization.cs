using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
using System.Xml;

namespace GARMEREL.Lib.Communications
{
    /// <summary>
    /// Serialização das chamadas WCF do broker: cliente e Host carregam os mesmos assemblies GARMEREL, então um valor
    /// cujo tipo não é o declarado no contrato (a classe de parâmetros do próprio processo, um SOLRITRASystemParameter&lt;T&gt;,
    /// um DataTable num dicionário, um object[], um System.Type) segue com o nome completo do tipo e volta como o mesmo tipo.
    /// </summary>
    internal class SOLRITRABrokerSerializerBehavior : DataContractSerializerOperationBehavior
    {
        private static readonly SOLRITRABrokerTypeResolver Resolver = new SOLRITRABrokerTypeResolver();

        private SOLRITRABrokerSerializerBehavior(OperationDescription operation, DataContractSerializerOperationBehavior original)
            : base(operation, original.DataContractFormatAttribute)
        {
            MaxItemsInObjectGraph = original.MaxItemsInObjectGraph;
            IgnoreExtensionDataObject = original.IgnoreExtensionDataObject;
        }

        /// <summary>
        /// Troca, em cada operação do contrato, o serializador padrão pelo do broker (as dos contratos XmlSerializer ficam como estão).
        /// </summary>
        internal static ContractDescription Apply(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                DataContractSerializerOperationBehavior original = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
                if (original == null || original is SOLRITRABrokerSerializerBehavior)
                    continue;
                operation.Behaviors.Remove(original);
                operation.Behaviors.Add(new SOLRITRABrokerSerializerBehavior(operation, original));
            }
            return contract;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, knownTypes, MaxItemsInObjectGraph, IgnoreExtensionDataObject, false, DataContractSurrogate, Resolver);
        }

        public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, knownTypes, MaxItemsInObjectGraph, IgnoreExtensionDataObject, false, DataContractSurrogate, Resolver);
        }
    }

    /// <summary>
    /// Nomeia pelo nome completo (AssemblyQualifiedName) o tipo de um valor que difere do declarado, quando é tipo do produto
    /// (de um assembly GARMEREL, ou DataTable/DataSet, System.Type, coleções e arrays deles e dos tipos simples).
    /// </summary>
    internal class SOLRITRABrokerTypeResolver : DataContractResolver
    {
        private const string TypeNamespace = "http://www.valrelin.com/broker/type";
        private const string DataNamespace = "http://schemas.datacontract.org/2004/07/System.Data";
        private const string XmlSchemaNamespace = "http://www.w3.org/2001/XMLSchema";

        public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver, out XmlDictionaryString typeName, out XmlDictionaryString typeNamespace)
        {
            if (knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace)
                && (type == declaredType || typeNamespace.Value == XmlSchemaNamespace || !IsProductType(type)))
                return true;

            XmlDictionary dictionary = new XmlDictionary();
            typeName = dictionary.Add(type.AssemblyQualifiedName);
            typeNamespace = dictionary.Add(TypeNamespace);
            return true;
        }

        public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
        {
            if (typeNamespace != TypeNamespace)
            {
                // DataTable e DataSet (IXmlSerializable) vão com o nome do contrato padrão mesmo dentro de coleções
                Type known = knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null);
                if (known == null && typeNamespace == DataNamespace)
                    known = typeName == typeof(DataTable).Name ? typeof(DataTable) : typeName == typeof(DataSet).Name ? typeof(DataSet) : null;
                return known;
            }
            Type type = Type.GetType(typeName, false);
            return type != null && IsProductType(type) ? type : null;
        }

        private static bool IsProductType(Type type)
        {
            if (type.IsArray)
                return IsProductType(type.GetElementType());
            if (type.IsGenericType)
                return (type.Assembly == typeof(object).Assembly || IsProductAssembly(type)) && type.GetGenericArguments().All(IsProductType);
            return type.IsPrimitive || type.IsEnum && IsProductAssembly(type) || IsProductAssembly(type)
                || type == typeof(object) || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid) || type == typeof(TimeSpan)
                || type == typeof(DataTable) || type == typeof(DataSet) || typeof(Type).IsAssignableFrom(type) || type.FullName == "System.UnitySerializationHolder";
        }

        private static bool IsProductAssembly(Type type)
        {
            return type.Assembly.GetName().Name.StartsWith("GARMEREL", StringComparison.OrdinalIgnoreCase);
        }
    }
}
