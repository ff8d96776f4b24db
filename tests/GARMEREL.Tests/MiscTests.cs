/*
 * Covers four smaller features. The first is a byte round trip through SOLRITRAImpExpData.Export
 * and Import. The second is Import's rejection of an unexpected type. The third is what
 * GetSerializedData includes depending on its first flag. The fourth is how the
 * SOLRITRAUpdateModule file list follows a file that is written, rewritten and deleted under
 * ApplicationPath. NovoItem builds the shared fixture: one GCONSSQL row with a DateTime column,
 * plus one dependency item with its own GDEP table.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using GARMEREL.Lib.ImpExp;
using GARMEREL.Lib.Server;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Recursos menores: exportação/importação de objetos e lista de atualização.
    /// </summary>
    public class MiscTests
    {
        /// <summary>
        /// The dependency has its own DataSet, taken from depTable.DataSet, so changes to it can be
        /// told apart from changes to the main data.
        /// </summary>
        private static SOLRITRAImpExpDataItem NovoItem()
        {
            var ds = new DataSet("OBJ");
            var table = ds.Tables.Add("GCONSSQL");
            table.Columns.Add("CODSENTENCA", typeof(string));
            table.Columns.Add("SENTENCA", typeof(string));
            table.Columns.Add("RECCREATEDON", typeof(DateTime));
            table.Rows.Add("CONS01", "SELECT 1", new DateTime(2024, 5, 6, 7, 8, 9));

            var dep = new SOLRITRAImpExpDataItem { Provider = "Dep", OriginalKey = new object[] { 1, "D" } };
            var depTable = new DataSet().Tables.Add("GDEP");
            depTable.Columns.Add("ID", typeof(int));
            depTable.Rows.Add(42);
            dep.Data = depTable.DataSet;

            var item = new SOLRITRAImpExpDataItem
            {
                Provider = "GlbImpExpConsSQLProvider",
                OriginalKey = new object[] { 0, "G", "CONS01" },
                Data = ds,
                ExportCNPJ = "12345678000199",
                ExportUserName = "mestre",
                ExportDateTime = new DateTime(2024, 5, 6),
                IsObjectManagement = true,
                NewCRC = "1"
            };
            item.DependenceItens.Add(dep);
            return item;
        }

        [Fact]
        public void ObjetoExportadoVoltaIgualNaImportacao()
        {
            var item = NovoItem();
            var data = new SOLRITRAImpExpData();
            data.ImpExpItems.Add(item);

            // Export produces bytes, and Import rebuilds a new object graph from them. Comparing
            // GetSerializedData on both sides covers the table contents, including the DateTime
            // column.
            byte[] conteudo = data.Export();
            var lido = SOLRITRAImpExpData.Import(conteudo);

            Assert.Single(lido.ImpExpItems);
            var volta = lido.ImpExpItems[0];
            Assert.Equal(item.Provider, volta.Provider);
            // OriginalKey is cast to object[] so the element values are compared rather than the
            // references.
            Assert.Equal((object[])item.OriginalKey, (object[])volta.OriginalKey);
            Assert.Equal(item.ExportCNPJ, volta.ExportCNPJ);
            Assert.Equal(item.IsObjectManagement, volta.IsObjectManagement);
            Assert.Equal(item.GetSerializedData(true, false), volta.GetSerializedData(true, false));
            Assert.Single(volta.DependenceItens);
            Assert.Equal(42, volta.DependenceItens[0].Data.Tables["GDEP"].Rows[0]["ID"]);
        }

        [Fact]
        public void ImportacaoNaoLeTipoForaDoProduto()
        {
            var item = NovoItem();
            // ImportParams accepts any object. A StringBuilder placed there is expected to make
            // Import throw SerializationException.
            item.ImportParams["Texto"] = new StringBuilder("texto");
            var data = new SOLRITRAImpExpData();
            data.ImpExpItems.Add(item);

            Assert.Throws<SerializationException>(() => SOLRITRAImpExpData.Import(data.Export()));
        }

        [Fact]
        public void DadoAlteradoMudaOTextoDoCrc()
        {
            var item = NovoItem();
            string antes = item.GetSerializedData(true, false);
            item.Data.Tables[0].Rows[0]["SENTENCA"] = "SELECT 2";
            Assert.NotEqual(antes, item.GetSerializedData(true, false));

            // With the first argument false, the dependency data is left out. Changing GDEP's ID
            // from 42 to 43 leaves the text unchanged, whereas the change to the main table above
            // did alter it.
            string semDep = item.GetSerializedData(false, false);
            item.DependenceItens[0].Data.Tables[0].Rows[0]["ID"] = 43;
            Assert.Equal(semDep, item.GetSerializedData(false, false));
        }

        [Fact]
        public void ListaDeAtualizacaoSegueOArquivoGravado()
        {
            // A random name keeps this file apart from other runs and from existing files in the
            // application folder.
            string nome = "_misc_update_" + Guid.NewGuid().ToString("N") + ".dat";
            string caminho = Path.Combine(SOLRITRAUpdateModule.ApplicationPath, nome);
            try
            {
                File.WriteAllText(caminho, "abc");
                // The first update passes the bare file name and the second passes the full path.
                // Both are expected to update one entry keyed by the file name, which the Single
                // check below confirms.
                SOLRITRAUpdateModule.UpdateFile(nome);
                var primeiro = SOLRITRAUpdateModule.GetFileList().Find(nome);
                Assert.NotNull(primeiro);
                // Size is in bytes: three for abc, six for abcdef.
                Assert.Equal(3, primeiro.Size);

                File.WriteAllText(caminho, "abcdef");
                SOLRITRAUpdateModule.UpdateFile(caminho);
                var segundo = SOLRITRAUpdateModule.GetFileList().Find(nome);
                Assert.Equal(6, segundo.Size);
                Assert.NotEqual(primeiro.Hash, segundo.Hash);
                Assert.Single(SOLRITRAUpdateModule.GetFileList(), f => f.FilePath == nome);

                File.Delete(caminho);
                // Updating after the file is deleted removes its entry from the list.
                SOLRITRAUpdateModule.UpdateFile(nome);
                Assert.Null(SOLRITRAUpdateModule.GetFileList().Find(nome));
            }
            finally
            {
                // This cleanup runs even when an assert fails partway through.
                if (File.Exists(caminho))
                    File.Delete(caminho);
            }
        }
    }
}
