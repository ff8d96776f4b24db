using System;
using System.Runtime.Serialization;
using System.Xml;

namespace GARMEREL.Lib.Communications
{
    /// <summary>
    /// Base dos serializadores WCF que gravam o objeto num formato binário compacto e entregam os bytes
    /// ao serializador padrão da operação.
    /// </summary>
    public abstract class SOLRITRABinaryXmlObjectSerializer : XmlObjectSerializer
    {
        private readonly XmlObjectSerializer _defaultSerializer;

        /// <param name="defaultSerializer">Serializador que grava/lê os bytes no XML da mensagem</param>
        protected SOLRITRABinaryXmlObjectSerializer(XmlObjectSerializer defaultSerializer)
        {
            if (defaultSerializer == null)
                throw new ArgumentNullException("defaultSerializer");
            _defaultSerializer = defaultSerializer;
        }

        /// <summary>Bytes do objeto.</summary>
        protected abstract byte[] SerializeGraph(object graph);

        /// <summary>Objeto lido dos bytes.</summary>
        protected abstract object DeserializeGraph(byte[] data);

        #region XmlObjectSerializer

        public override void WriteObject(XmlDictionaryWriter writer, object graph)
        {
            _defaultSerializer.WriteObject(writer, SerializeGraph(graph));
        }

        public override void WriteStartObject(XmlDictionaryWriter writer, object graph)
        {
            _defaultSerializer.WriteStartObject(writer, SerializeGraph(graph));
        }

        public override void WriteObjectContent(XmlDictionaryWriter writer, object graph)
        {
            _defaultSerializer.WriteObjectContent(writer, SerializeGraph(graph));
        }

        public override void WriteEndObject(XmlDictionaryWriter writer)
        {
            _defaultSerializer.WriteEndObject(writer);
        }

        public override object ReadObject(XmlDictionaryReader reader, bool verifyObjectName)
        {
            return DeserializeGraph(_defaultSerializer.ReadObject(reader, verifyObjectName) as byte[]);
        }

        public override bool IsStartObject(XmlDictionaryReader reader)
        {
            return _defaultSerializer.IsStartObject(reader);
        }

        #endregion
    }
}
