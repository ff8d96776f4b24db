/*
 * Checks two serialization paths. A SOLRITRAParamsProc subclass must survive a
 * DataContractSerializer round trip with its base and derived fields intact.
 * SOLRITRAUtils.ObjectToString and StringToObject must copy exactly the properties marked
 * [SOLRITRASerialized(true)] onto another instance, overwriting the values already there.
 * ContextoFake holds some values in a dictionary with getter defaults and nests a data contract
 * object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using GARMEREL.Lib;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Parâmetros de processo (SOLRITRAParamsProc) e forma texto dos objetos com [SOLRITRASerialized] (SOLRITRAUtils).
    /// </summary>
    public class ParamsProcTests
    {
        /// <summary>
        /// Objeto com propriedades guardadas como as do SOLRITRAContext: os valores ficam numa tabela interna
        /// e os getters devolvem um padrão quando a chave não existe.
        /// </summary>
        public class ContextoFake
        {
            /// <summary>
            /// Backing store for CodUsuario and CodColigada under the keys "usuario" and
            /// "coligada"; the other properties are auto-properties.
            /// </summary>
            private readonly Dictionary<string, object> _valores = new Dictionary<string, object>();

            private object Get(string chave)
            {
                object valor;
                return _valores.TryGetValue(chave, out valor) ? valor : null;
            }

            [SOLRITRASerialized(true)]
            public string CodUsuario { get { return (string)Get("usuario"); } set { _valores["usuario"] = value; } }

            [SOLRITRASerialized(true)]
            public int CodColigada { get { return Get("coligada") != null ? (int)Get("coligada") : -1; } set { _valores["coligada"] = value; } }

            [SOLRITRASerialized(true)]
            public DateTime DataSistema { get; set; }

            /// <summary>
            /// Nullable, so a null in the original must overwrite the 9 that the copy starts with.
            /// </summary>
            [SOLRITRASerialized(true)]
            public int? CodFilial { get; set; }

            /// <summary>
            /// The test value contains ';' and '=', which the text form has to carry unchanged.
            /// </summary>
            [SOLRITRASerialized(true)]
            public string ConnectionString { get; set; }

            [SOLRITRASerialized(true)]
            public Transporte DataTransp { get; set; }

            /// <summary>
            /// Marked false, so it is left out; SemAtributo, which has no attribute, is left out as
            /// well.
            /// </summary>
            [SOLRITRASerialized(false)]
            public string Oculta { get; set; }

            public string SemAtributo { get; set; }
        }

        /// <summary>
        /// Objeto composto, como o MetaDataTransport do CorporePrincipal.
        /// </summary>
        [DataContract]
        public class Transporte
        {
            [DataMember]
            public string ActionModule { get; set; }
        }

        [Fact]
        public void ParamsProc_SobreviveASerializacaoDoServidorDeJobs()
        {
            // IRMSJobData.SubmitJob e IRMSJobServerOLD.Execute são operações WCF que recebem um SOLRITRAParamsProc; o broker as
            // serializa com o DataContractSerializer, cujo resolver (SOLRITRADataContractResolver) aceita as classes derivadas.
            // Aqui a derivada entra como known type. A classe derivada e os dados da base precisam voltar.
            var enviado = new SOLRITRASmartLinkConsumerExecutorParamsProc
            {
                ActionName = "GlbSmartLinkAction",
                ProcessName = "SmartLinkConsumer",
                ServerName = "SOLRITRASmartLinkConsumerExecutorServer",
                JobID = new SOLRITRAJobID(10, 3),
                ScheduleDateTime = new DateTime(2030, 1, 2, 3, 4, 5),
                UUIDMessage = "a1b2",
                QtdeTentativasExec = 2
            };
            enviado.PrimaryKeyList.Add(new object[] { 1, "0001" });

            // Passing the derived type as a known type lets it be written and read under the
            // declared base type; without it, WriteObject throws SerializationException.
            var serializer = new DataContractSerializer(typeof(SOLRITRAParamsProc), new[] { typeof(SOLRITRASmartLinkConsumerExecutorParamsProc) });
            SOLRITRAParamsProc recebido;
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, enviado);
                // Rewinds the stream so ReadObject starts from the written data.
                stream.Position = 0;
                recebido = (SOLRITRAParamsProc)serializer.ReadObject(stream);
            }

            var smartLink = Assert.IsType<SOLRITRASmartLinkConsumerExecutorParamsProc>(recebido);
            // ExecutionId is never set above, so matching values show the serializer carries it.
            Assert.Equal(enviado.ExecutionId, recebido.ExecutionId);
            Assert.Equal("GlbSmartLinkAction", recebido.ActionName);
            Assert.Equal("SmartLinkConsumer", recebido.ProcessName);
            Assert.Equal("SOLRITRASmartLinkConsumerExecutorServer", recebido.ServerName);
            Assert.True(enviado.JobID.Equals(recebido.JobID));
            Assert.Equal(enviado.ScheduleDateTime, recebido.ScheduleDateTime);
            // The key comes back as an object[] compared element by element, 1 and "0001".
            Assert.Equal(new object[] { 1, "0001" }, Assert.Single(recebido.PrimaryKeyList));
            Assert.Equal("a1b2", smartLink.UUIDMessage);
            Assert.Equal(2, smartLink.QtdeTentativasExec);
        }

        [Fact]
        public void ObjectToString_ContextoVoltaPeloStringToObject()
        {
            // SOLRITRAContext.ToString/FromString e CorporePrincipal.ToString/FromString usam estes dois métodos
            var original = new ContextoFake
            {
                CodUsuario = "mestre",
                CodColigada = 5,
                DataSistema = new DateTime(2024, 2, 29),
                CodFilial = null,
                ConnectionString = "Data Source=srv;Initial Catalog=CorporeRM;Password=a;b=c",
                DataTransp = new Transporte { ActionModule = "P" }
            };
            // The copy starts with different values, so each assertion shows an overwrite,
            // including CodFilial going from 9 to null.
            var copia = new ContextoFake { CodFilial = 9, ConnectionString = "outra" };

            SOLRITRAUtils.StringToObject(copia, SOLRITRAUtils.ObjectToString(original));

            Assert.Equal("mestre", copia.CodUsuario);
            Assert.Equal(5, copia.CodColigada);
            Assert.Equal(new DateTime(2024, 2, 29), copia.DataSistema);
            Assert.Null(copia.CodFilial);
            Assert.Equal(original.ConnectionString, copia.ConnectionString);
            Assert.Equal("P", copia.DataTransp.ActionModule);
        }

        [Fact]
        public void ObjectToString_SoLevaAsPropriedadesMarcadasComoSerializadas()
        {
            // The original sets only unmarked properties, so the copy's "fica" values must survive
            // the transfer.
            var original = new ContextoFake { Oculta = "não vai", SemAtributo = "também não" };
            var copia = new ContextoFake { Oculta = "fica", SemAtributo = "fica" };

            SOLRITRAUtils.StringToObject(copia, SOLRITRAUtils.ObjectToString(original));

            Assert.Equal("fica", copia.Oculta);
            Assert.Equal("fica", copia.SemAtributo);
        }
    }
}
