using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Xml;
using System.Xml.Schema;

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
            : base(operation, original?.DataContractFormatAttribute ?? new DataContractFormatAttribute())
        {
            // Sem o comportamento padrão (o Mono não o põe nas operações), o limite é o do serializador que o Mono criaria
            MaxItemsInObjectGraph = original?.MaxItemsInObjectGraph ?? int.MaxValue;
            IgnoreExtensionDataObject = original?.IgnoreExtensionDataObject ?? false;
        }

        /// <summary>
        /// Troca, em cada operação do contrato, o serializador padrão pelo do broker (as dos contratos XmlSerializer ficam como estão).
        /// </summary>
        internal static ContractDescription Apply(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                DataContractSerializerOperationBehavior original = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
                if (original is SOLRITRABrokerSerializerBehavior || operation.Behaviors.Find<XmlSerializerOperationBehavior>() != null)
                    continue;
                if (original != null)
                    operation.Behaviors.Remove(original);
                operation.Behaviors.Add(new SOLRITRABrokerSerializerBehavior(operation, original));
            }
            return contract;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            XmlDictionary dictionary = new XmlDictionary();
            return CreateSerializer(type, dictionary.Add(name), dictionary.Add(ns), knownTypes);
        }

        /// <summary>
        /// DataSet e DataTable declarados na operação vão pelos serializadores binários do produto (o DataSet tipado volta
        /// como o seu tipo); o resto pelo DataContractSerializer com o resolvedor dos tipos do produto.
        /// </summary>
        public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
        {
            if (type == typeof(DataSet))
                return new SOLRITRADataSetSerializer(new DataContractSerializer(typeof(byte[]), name, ns));
            if (type == typeof(DataTable))
                return new SOLRITRADataTableSerializer(new DataContractSerializer(typeof(byte[]), name, ns));
            return new DataContractSerializer(type, name, ns, knownTypes, MaxItemsInObjectGraph, IgnoreExtensionDataObject, false, DataContractSurrogate, Resolver);
        }
    }

    /// <summary>
    /// Nomeia pelo nome completo (AssemblyQualifiedName) o tipo de um valor que difere do declarado, quando é tipo do produto
    /// (de um assembly GARMEREL, ou DataTable/DataSet, System.Type, exceções e o dicionário Data delas, coleções e arrays deles e dos tipos simples).
    /// A coleção enviada num IEnumerable&lt;T&gt; declarado segue sem nome (o resolvedor padrão responde sem namespace).
    /// </summary>
    internal class SOLRITRABrokerTypeResolver : DataContractResolver
    {
        private const string TypeNamespace = "http://www.valrelin.com/broker/type";
        private const string ArraysNamespace = "http://schemas.microsoft.com/2003/10/Serialization/Arrays";
        private const string ClrNamespace = "http://schemas.datacontract.org/2004/07/";
        private static readonly ConcurrentDictionary<string, Type> _contractTypes = new ConcurrentDictionary<string, Type>();
        private const string DataNamespace = "http://schemas.datacontract.org/2004/07/System.Data";
        private const string XmlSchemaNamespace = "http://www.w3.org/2001/XMLSchema";

        public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver, out XmlDictionaryString typeName, out XmlDictionaryString typeNamespace)
        {
            if (knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace)
                && (type == declaredType || typeNamespace == null || typeNamespace.Value == XmlSchemaNamespace || !IsProductType(type)))
                return true;

            XmlDictionary dictionary = new XmlDictionary();
            typeName = dictionary.Add(XmlConvert.EncodeLocalName(type.AssemblyQualifiedName));
            typeNamespace = dictionary.Add(TypeNamespace);
            return true;
        }

        public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
        {
            if (typeNamespace != TypeNamespace)
                return knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null)
                    ?? _contractTypes.GetOrAdd(typeNamespace + ":" + typeName, key => FindContractType(typeName, typeNamespace));
            Type type = Type.GetType(XmlConvert.DecodeName(typeName), false);
            return type != null && IsProductType(type) ? type : null;
        }

        /// <summary>
        /// Tipo do produto pelo nome de contrato padrão: o serializador do Mono escreve assim um campo declarado como object
        /// ou como classe base (e DataTable/DataSet em qualquer lugar), sem passar pelo TryResolveType. Também o array de
        /// um tipo simples (ArrayOfstring num dicionário) e a exceção de qualquer assembly carregado (resposta de um item); a de
        /// um assembly que o cliente não carregou (a do provedor do banco) volta como Exception, com a mensagem.
        /// </summary>
        private static Type FindContractType(string typeName, string typeNamespace)
        {
            if (typeNamespace == ArraysNamespace)
                return typeName == "ArrayOfanyType" ? typeof(object[]) : typeName == "ArrayOfKeyValueOfstringanyType" ? typeof(Dictionary<string, object>)
                    : typeName.StartsWith("ArrayOf", StringComparison.Ordinal) ? XmlSchemaType.GetBuiltInSimpleType(new XmlQualifiedName(typeName.Substring(7), XmlSchemaNamespace))?.Datatype.ValueType.MakeArrayType() : null;
            if (typeNamespace == DataNamespace)
                return typeName == typeof(DataTable).Name ? typeof(DataTable) : typeName == typeof(DataSet).Name ? typeof(DataSet) : null;
            string clrName = typeNamespace.StartsWith(ClrNamespace, StringComparison.Ordinal) ? typeNamespace.Substring(ClrNamespace.Length) + "." + typeName : null;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && a.GetName().Name.StartsWith("GARMEREL", StringComparison.OrdinalIgnoreCase))
                .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(t => !t.IsGenericTypeDefinition && (clrName != null ? t.FullName == clrName : t.Name == typeName))
                ?? AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && clrName != null).Select(a => a.GetType(clrName, false)).FirstOrDefault(t => t != null && typeof(Exception).IsAssignableFrom(t))
                ?? (clrName != null && typeName.EndsWith("Exception", StringComparison.Ordinal) ? typeof(Exception) : null);
        }

        internal static bool IsProductType(Type type)
        {
            if (type.IsArray)
                return IsProductType(type.GetElementType());
            if (type.IsGenericType)
                return (type.Assembly == typeof(object).Assembly || IsProductAssembly(type)) && type.GetGenericArguments().All(IsProductType);
            return type.IsPrimitive || IsProductAssembly(type)
                || type == typeof(object) || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid) || type == typeof(TimeSpan)
                || type == typeof(DataTable) || type == typeof(DataSet) || typeof(Type).IsAssignableFrom(type) || type.FullName == "System.UnitySerializationHolder"
                || typeof(Exception).IsAssignableFrom(type) || type.FullName == "System.Collections.ListDictionaryInternal";
        }

        private static bool IsProductAssembly(Type type)
        {
            return type.Assembly.GetName().Name.StartsWith("GARMEREL", StringComparison.OrdinalIgnoreCase);
        }
    }
}
