/*
 * Installs custom type handling into WCF data contract serialization.
 * SOLRITRARecognizeAllTypesAttribute, applied as a contract or endpoint behavior, visits each
 * operation of the contract and gives its DataContractSerializerOperationBehavior one shared
 * SOLRITRADataContractResolver. That resolver writes types the default resolver cannot name under
 * a hyphen-joined namespace of assembly, CLR namespace and full name. On reading, it splits that
 * namespace back into a type, keeps only product types, and otherwise falls back to the declared
 * type. SOLRITRACustomSerializerOperationBehavior replaces the serializer itself: DataTable and
 * DataSet get dedicated serializers wrapped around one lazily built NetDataContractSerializer
 * whose SOLRITRAProductTypeBinder limits which types may be read. The HTTP transport element
 * exports no policy, and DataSetContainer rebuilds a DataSet, or a subclass named by the sender,
 * from raw bytes.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using System.Runtime.Serialization;
using System.Web;
using System.ServiceModel.Configuration;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.Data;

namespace GARMEREL.Lib.Communications
{
    /// <summary>
    /// Works as both a contract behavior and an endpoint behavior; either route ends in
    /// CreateMyDataContractSerializerOperationBehaviors, so client and service encode and decode
    /// type names the same way.
    /// </summary>
    public class SOLRITRARecognizeAllTypesAttribute : IContractBehavior, IEndpointBehavior
    {
        public string Assembly { get; set; }

        #region IContractBehavior Members

        /// <summary>
        /// One static resolver is shared by every instance of the behavior and every operation it
        /// touches.
        /// </summary>
        static SOLRITRADataContractResolver g_Resolver = new SOLRITRADataContractResolver();

        public void AddBindingParameters(ContractDescription contractDescription, ServiceEndpoint endpoint,
                                         BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint,
                                        ClientRuntime clientRuntime)
        {
            // The client side installs the same resolver as the dispatch side, so names written by
            // one end can be resolved by the other.
            this.CreateMyDataContractSerializerOperationBehaviors(contractDescription);
        }

        public void ApplyDispatchBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint,
                                          DispatchRuntime dispatchRuntime)
        {
            this.CreateMyDataContractSerializerOperationBehaviors(contractDescription);
        }

        public void Validate(ContractDescription contractDescription, ServiceEndpoint endpoint)
        {
        }

        #endregion IContractBehavior Members

        internal void CreateMyDataContractSerializerOperationBehaviors(ContractDescription contractDescription)
        {
            // Each operation is patched separately because the serializer behavior belongs to the
            // operation, not to the contract.
            foreach (OperationDescription opDesc in contractDescription.Operations)
            {
                this.CreateMyDataContractSerializerOperationBehavior(opDesc);
            }
        }

        internal void CreateMyDataContractSerializerOperationBehavior(OperationDescription operation)
        {
            // Find returns null when the operation has no data contract serializer behavior; such
            // an operation is left unchanged.
            DataContractSerializerOperationBehavior dataContractBehavior =
                operation.Behaviors.Find<DataContractSerializerOperationBehavior>()
                as DataContractSerializerOperationBehavior;

            // Recreates the shared resolver if the static field has been cleared, so a null
            // resolver is never assigned.
            if (null == g_Resolver) { g_Resolver = new SOLRITRADataContractResolver(); }
            if (dataContractBehavior != null) dataContractBehavior.DataContractResolver = g_Resolver;
        }

        #region IEndpointBehavior Members

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // Uses the endpoint's contract. Applying the behavior both ways just assigns the same
            // resolver twice.
            this.CreateMyDataContractSerializerOperationBehaviors(endpoint.Contract);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            this.CreateMyDataContractSerializerOperationBehaviors(endpoint.Contract);
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        #endregion IEndpointBehavior Members
    }

    /// <summary>
    /// Copies every setting of the given HTTP transport element, but its ExportPolicy does nothing,
    /// so WSDL generation gets no policy assertions from the transport.
    /// </summary>
    public class HttpTransportBindingElementWithoutPolicyOnWsdl : HttpTransportBindingElement, IPolicyExportExtension
    {
        HttpTransportBindingElementWithoutPolicyOnWsdl be;
        public HttpTransportBindingElementWithoutPolicyOnWsdl(
            HttpTransportBindingElement bindingElementBase)
            : base(bindingElementBase)
        { }

        public override BindingElement Clone()
        {
            // Clone must return this derived type; the base Clone would produce a plain
            // HttpTransportBindingElement and bring back policy export in the copies the binding
            // makes.
            return new HttpTransportBindingElementWithoutPolicyOnWsdl(this);
        }

        void IPolicyExportExtension.ExportPolicy(MetadataExporter exporter, PolicyConversionContext context)
        {
        }
    }

    public class SOLRITRACustomSerializerOperationBehavior : DataContractSerializerOperationBehavior
    {
        /// <summary>
        /// The three serializers are created on first use and then shared by every operation using
        /// this behavior; the DataTable and DataSet serializers wrap the same default instance.
        /// </summary>
        static System.Runtime.Serialization.XmlObjectSerializer g_DefaultSerializer;
        static SOLRITRADataTableSerializer g_SOLRITRADataTableSerializer;
        static SOLRITRADataSetSerializer g_SOLRITRADataSetSerializer;

        public SOLRITRACustomSerializerOperationBehavior(OperationDescription operationDescription) : base(operationDescription) {}

        /// <summary>
        /// The name, namespace and known-types arguments are ignored; only the type decides which
        /// serializer is used.
        /// </summary>
        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return GetSerializer(type);
        }

        public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
        {
            return GetSerializer(type);
        }

        private static XmlObjectSerializer GetSerializer(Type type)
        {
            // The comparison is exact, so a class derived from DataTable or DataSet is not matched
            // here and goes to the default serializer.
            if (type == typeof(DataTable))
                return GetSOLRITRADataTableSerializer();
            else if (type == typeof(DataSet))
                return GetSOLRITRADataSetSerializer();
            else
                return GetDefaultSerializer();
        }

        private static XmlObjectSerializer GetDefaultSerializer()
        {
            if (g_DefaultSerializer == null)
            {
                // Setting Binder routes every type named in incoming content through
                // SOLRITRAProductTypeBinder, which throws for anything outside its allowed set.
                g_DefaultSerializer = new System.Runtime.Serialization.NetDataContractSerializer() { Binder = new SOLRITRAProductTypeBinder() };
            }
            return g_DefaultSerializer;
        }


        private static SOLRITRADataTableSerializer GetSOLRITRADataTableSerializer()
        {
            if (g_SOLRITRADataTableSerializer == null)
            {
                g_SOLRITRADataTableSerializer = new SOLRITRADataTableSerializer(GetDefaultSerializer());
            }
            return g_SOLRITRADataTableSerializer;
        }
        private static SOLRITRADataSetSerializer GetSOLRITRADataSetSerializer()
        {
            if (g_SOLRITRADataSetSerializer == null)
            {
                g_SOLRITRADataSetSerializer = new SOLRITRADataSetSerializer(GetDefaultSerializer());
            }
            return g_SOLRITRADataSetSerializer;
        }
    }

    public class SOLRITRADataContractResolver : DataContractResolver
    {
        /// <summary>
        /// Default resolution is tried first. A type it cannot name gets its short name, plus a
        /// namespace of "-", the assembly full name, "-", the CLR namespace, "-", and the full
        /// name. For type Pkg.Item in assembly A this gives the name "Item" and the namespace
        /// "-A-Pkg-Pkg.Item".
        /// </summary>
        public override bool TryResolveType(Type type, Type declaredType, DataContractResolver knownTypeResolver, out XmlDictionaryString typeName, out XmlDictionaryString typeNamespace)
        {
            typeName = null;
            typeNamespace = null;

            //O código abaixo executa o processo default. Ao usar 'null' no parametro do knownTypeResolver,
            //evitamos navegar por todo o Array de DataContractResolver
            bool resolved = knownTypeResolver.TryResolveType(type, declaredType, null, out typeName, out typeNamespace);

            if (!resolved)
            {
                XmlDictionary dictionary = new XmlDictionary();
                typeName = dictionary.Add(type.Name);
                // The leading hyphen leaves an empty first piece after splitting, which is why
                // ResolveName counts its pieces from the end.
                typeNamespace = dictionary.Add("-" + type.Assembly.FullName + "-" + type.Namespace + "-" + type.FullName);
                resolved = true;
            }
            return resolved;
        }

        /// <summary>
        /// Default resolution runs first. Only if it fails is the hyphen-encoded namespace decoded,
        /// and any failure ends with the declared type rather than null.
        /// </summary>
        public override Type ResolveName(string typeName, string typeNamespace, Type declaredType, DataContractResolver knownTypeResolver)
        {
            Type type = null;

            //O código abaixo executa o processo default. Ao usar 'null' no parametro do knownTypeResolver,
            //evitamos navegar por todo o Array de DataContractResolver
            type = knownTypeResolver.ResolveName(typeName, typeNamespace, declaredType, null);

            if (type == null)
            {
                // "-A-Pkg-Pkg.Item" splits into "", "A", "Pkg", "Pkg.Item". The last three pieces
                // become the assembly, namespace and full class name. A namespace with fewer than
                // two hyphens, such as an ordinary contract URI, skips decoding.
                var asms = typeNamespace.Split('-');
                if (asms.Length > 2)
                {
                    string asm = asms[asms.Length - 3];
                    string namespc = asms[asms.Length - 2];
                    string myclass = asms[asms.Length - 1];

                    // Pelo nome vindo da mensagem só se carrega assembly do produto
                    Assembly assembly = null;
                    // Only an assembly whose simple name starts with GARMEREL, ignoring case, is
                    // loaded. A malformed name or a load failure is swallowed and leaves assembly
                    // null.
                    try { if (new AssemblyName(asm).Name.StartsWith("GARMEREL", StringComparison.OrdinalIgnoreCase)) assembly = AppDomain.CurrentDomain.Load(asm); }
                    catch { }
                    if (assembly != null)
                    {
                        try
                        {
                            // Case-insensitive lookup that returns null instead of throwing when
                            // the type is absent. If it still throws, the name is rebuilt from the
                            // decoded namespace and the message's type name.
                            type = assembly.GetType(myclass, false, true);
                        }
                        catch
                        {
                            myclass = namespc + "." + typeName;
                            type = assembly.GetType(myclass, false, true);
                        }

                        if (type == null)
                        {
                            // A type not found in the named assembly is searched for across the
                            // loaded assemblies. After this step, a type that fails the broker's
                            // product-type check is discarded.
                            type = SOLRITRAUtils.GetTypeInLoadedAssemblies(myclass, SOLRITRAUtils.RMSGETASSEMBLYTYPE.ALL);
                        }
                    }
                    else
                    {
                        type = SOLRITRAUtils.GetTypeInLoadedAssemblies(myclass, SOLRITRAUtils.RMSGETASSEMBLYTYPE.ALL);
                    }

                    // Só os tipos do produto (a regra do broker); os outros ficam como o tipo declarado
                    if (type != null && !SOLRITRABrokerTypeResolver.IsProductType(type))
                        type = null;
                }
            }

            // Reached when default resolution failed, the namespace was not in the hyphen format,
            // or the found type was not a product type; deserialization then uses the declared
            // type.
            if (type == null)
            {
                type = declaredType;
            }

            return type;
        }

        /// <summary>
        /// Returns true as soon as the type, including attributes it inherits, carries any
        /// KnownTypeAttribute.
        /// </summary>
        public bool TypeHasKnownType(Type type)
        {
            var result = false;
            var customAttributes = Attribute.GetCustomAttributes(type);

            foreach (var attribute in customAttributes)
            {
                if (attribute is KnownTypeAttribute)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Na leitura, só os tipos do produto (a regra do broker, <see cref="SOLRITRABrokerTypeResolver"/>), os enums e a Version
    /// (que o DataSet grava na sua serialização); outro tipo nomeado no conteúdo interrompe a leitura.
    /// No NetDataContractSerializer o assembly "0" é o mscorlib.
    /// </summary>
    internal class SOLRITRAProductTypeBinder : SerializationBinder
    {
        /// <summary>
        /// Assembly "0" is looked up in the assembly that defines object; other names go through
        /// Type.GetType without throwing. Enums, Version and product types pass. An unresolvable
        /// name or any other type raises SerializationException, which stops the read.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = assemblyName == "0" ? typeof(object).Assembly.GetType(typeName, false) : Type.GetType(typeName + ", " + assemblyName, false);
            if (type == null || !(type.IsEnum || type == typeof(Version) || SOLRITRABrokerTypeResolver.IsProductType(type)))
                throw new SerializationException(string.Format("Tipo não permitido na leitura: {0}, {1}", typeName, assemblyName));
            return type;
        }
    }

    [Serializable]
    [DataContract]
    internal class DataSetContainer
    {
        /// <summary>
        /// Holds the assembly-qualified name of the sender's DataSet class; it may be empty.
        /// </summary>
        [DataMember]
        public String TypeName { get; set; }

        [DataMember]
        public Byte[] Data { get; set; }

        public DataSet GetDataSet()
        {
            // Defaults to plain DataSet. The stored name replaces it only when that name resolves
            // here to DataSet or a subclass.
            Type type = typeof(DataSet);
            if (!String.IsNullOrEmpty(this.TypeName))
            {
                Type svrType = Type.GetType(this.TypeName);
                if (svrType != null && typeof(DataSet).IsAssignableFrom(svrType)) type = svrType;
            }

            byte[] data = this.Data;
            DataSet dsData = AdoNetHelper.DeserializeDataSet(data);

            // handling dataset derived classes
            if (type != typeof(DataSet))
            {
                // The subclass needs a public parameterless constructor. The deserialized data is
                // merged into the new instance with AddWithKey, then the intermediate DataSet is
                // disposed.
                var dsNew = (DataSet)Activator.CreateInstance(type);
                DataSetUtils.MergeDataSets(dsData, dsNew, true, MissingSchemaAction.AddWithKey);
                dsData.Dispose();
                dsData = dsNew;
            }

            return dsData;
        }
    }

}
