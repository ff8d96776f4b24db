/*
 * Tests the broker file model in three steps: SOLRITRABrokerTypeInfo classifies a type by its base
 * class and interfaces, SOLRITRABrokerInfo turns a server's text fields into a BrokerItem inside
 * SOLRITRABrokerData, and SOLRITRABrokerFileReader reads back what SOLRITRABrokerData.Save wrote.
 * NovoServidor builds the same server description on every call, so repeated calls share one
 * locale and identifier.
 */
using System;
using System.IO;
using System.Linq;
using GARMEREL.Lib;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Server.Broker;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Arquivo do broker: classificação dos tipos, entradas (BrokerItem) montadas a partir deles e leitura do arquivo gravado.
    /// </summary>
    public class BrokerFileTests
    {
        [Fact]
        public void TypeInfo_ClassificaPelaClasseBaseEPelasInterfaces()
        {
            // AcaoDeVisao implements IRMSActionView and IRMSActionServ and no Excel interface, so
            // the assertions tie IsActionView and IsActionProcess to those interfaces and leave
            // IsActionExcel false.
            var acao = new SOLRITRABrokerTypeInfo(typeof(AcaoDeVisao));
            Assert.Equal(BrokerItemType.ACTION, acao.ItemType);
            Assert.True(acao.IsActionView);
            Assert.True(acao.IsActionProcess);
            Assert.False(acao.IsActionExcel);

            // Modulo has no action base class, only IRMSModule.
            Assert.Equal(BrokerItemType.MODULE, new SOLRITRABrokerTypeInfo(typeof(Modulo)).ItemType);
            // O broker não consegue instanciar uma classe abstrata: ela não vira entrada
            Assert.Equal(BrokerItemType.NONE, new SOLRITRABrokerTypeInfo(typeof(AcaoAbstrata)).ItemType);
        }

        [Fact]
        public void BrokerInfo_ViraEntradaQueOBrokerAchaESemDuplicar()
        {
            var broker = new SOLRITRABrokerData();
            // Como SOLRITRABrokerFile monta a informação de um servidor
            SOLRITRABrokerInfo info = NovoServidor("SOLRITRATesteServer");

            // The broker is still empty here, so the entry is new. The duplicate case is checked
            // at the end.
            Assert.True(info.isIncludableBrokerRow(broker));
            info.AddToBrokerDataSet(broker);

            // Entries are found by the key pair of locale and identifier, the values NovoServidor
            // puts in LocaleId and Id.
            BrokerItem item = broker.Data.Find(new object[] { "BRA", "SOLRITRATesteServer" });
            Assert.NotNull(item);
            Assert.Equal("GARMEREL.Teste.SOLRITRATesteServer", item.FullClassName);
            Assert.Equal("RM.Teste.Server.dll", item.Assembly);
            // Type holds the SERVER enum value cast to char, which is expected to read "S".
            // Sliceable "T", AutoRegister "True" and NotifyRegister "False" become the booleans
            // below.
            Assert.Equal("S", item.Type);
            Assert.True(item.AutoRegister);
            Assert.False(item.NotifyRegister);
            Assert.True(item.Sliceable);

            // Mesma localização e mesmo identificador: a primeira entrada fica
            Assert.False(NovoServidor("SOLRITRATesteServer").isIncludableBrokerRow(broker));
        }

        [Fact]
        public void Leitor_LeOArquivoGravadoEVoltaVazioSemArquivo()
        {
            // A GUID in "N" format keeps the file name unique under the temp folder.
            string arquivo = Path.Combine(Path.GetTempPath(), "_Broker" + Guid.NewGuid().ToString("N") + ".dat");
            try
            {
                var gravado = new SOLRITRABrokerData();
                NovoServidor("SOLRITRATesteServer").AddToBrokerDataSet(gravado);
                gravado.Save(arquivo);

                IRMSBrokerData lido = new SOLRITRABrokerFileReader(arquivo).LoadBrokerData();
                BrokerItem item = lido.Data.Find(new object[] { "BRA", "SOLRITRATesteServer" });
                Assert.Equal("RM.Teste.Server.dll", item.Assembly);
                Assert.True(item.Sliceable);

                // A path that does not exist must give non-null Data with no entries, not an
                // exception.
                IRMSBrokerData vazio = new SOLRITRABrokerFileReader(arquivo + ".inexistente").LoadBrokerData();
                Assert.NotNull(vazio.Data);
                Assert.Empty(vazio.Entries);
            }
            finally
            {
                // File.Delete does not throw when the file is absent, so this cleanup also works
                // if Save never created it.
                File.Delete(arquivo);
            }
        }

        /// <summary>
        /// Every field is text. Booleans go through Convert.ToString, which yields "True" or
        /// "False".
        /// </summary>
        private static SOLRITRABrokerInfo NovoServidor(string id)
        {
            var info = new SOLRITRABrokerInfo("", "", "", "", "", "", "", "", "", "", "", "false");
            info.LocaleId = "BRA";
            info.Id = id;
            info.Type = Convert.ToString((char)BrokerItemType.SERVER);
            info.SubType = "P;";
            info.Sliceable = "T";
            info.AutoRegister = Convert.ToString(true);
            info.NotifyRegister = Convert.ToString(false);
            info.Caption = id;
            info.HostClientEnabled = Convert.ToString(false);
            info.Published = "N";
            info.FullClassName = "GARMEREL.Teste." + id;
            info.Assembly = "RM.Teste.Server.dll";
            return info;
        }

        /// <summary>
        /// Caption and Execute are implemented explicitly, and DoExecute is overridden with an
        /// empty body, so the class is concrete, unlike AcaoAbstrata.
        /// </summary>
        public class AcaoDeVisao : SOLRITRAAction, IRMSActionView, IRMSActionServ
        {
            string IRMSAction.Caption { get { return "Visão"; } }
            void IRMSAction.Execute() { }
            protected override void DoExecute(object[] parameters) { }
        }

        public abstract class AcaoAbstrata : SOLRITRAAction
        {
        }

        public class Modulo : IRMSModule
        {
            public void SetDbServices(object dbServices) { }
            public void Dispose() { }
        }
    }
}
