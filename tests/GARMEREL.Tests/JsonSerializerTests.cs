/*
 * Round-trip tests for DataSet serialization. The DataSet passes through SOLRITRAJsonSerializer as
 * JSON, through SOLRITRADataSetSerializer wrapping NetDataContractSerializer, and through the
 * serializer that SOLRITRACustomSerializerOperationBehavior creates for a WCF operation. Every
 * round trip is checked by comparing the Dump text of the source DataSet with that of the result.
 * That text covers schema, keys, row states, original and current values, and relations. The
 * binary tests also check row errors and extended properties, and they check that a value whose
 * type is not one of the product's types is refused when read.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
using System.Text;
using GARMEREL.Lib;
using GARMEREL.Lib.Communications;
using GARMEREL.Lib.Server;
using Newtonsoft.Json.Linq;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Serialização de DataSets: JSON do FrameHTML (SOLRITRAJsonSerializer) e binária do WCF (SOLRITRADataSetSerializer).
    /// </summary>
    public class JsonSerializerTests
    {
        /// <summary>
        /// DataSet com schema próprio, como os que os data servers devolvem em ReadSchema.
        /// </summary>
        public class FuncionarioDataSet : DataSet
        {
            /// <summary>
            /// Typed DataSet with a parent table and a child table. Each has a composite primary
            /// key, and a relation links the parent's key to the child's CODCOLIGADA and CHAPA
            /// columns.
            /// </summary>
            public FuncionarioDataSet()
            {
                DataTable func = Tables.Add("PFUNC");
                func.Columns.Add("CODCOLIGADA", typeof(int));
                func.Columns.Add("CHAPA", typeof(string));
                func.Columns.Add("SALARIO", typeof(decimal));
                func.Columns.Add("DTADMISSAO", typeof(DateTime));
                func.PrimaryKey = new[] { func.Columns["CODCOLIGADA"], func.Columns["CHAPA"] };

                DataTable dep = Tables.Add("PFDEPEND");
                dep.Columns.Add("CODCOLIGADA", typeof(int));
                dep.Columns.Add("CHAPA", typeof(string));
                dep.Columns.Add("NRODEPEND", typeof(int));
                dep.Columns.Add("NOME", typeof(string));
                dep.PrimaryKey = new[] { dep.Columns["CODCOLIGADA"], dep.Columns["CHAPA"], dep.Columns["NRODEPEND"] };

                // The relation requires every child row to have a matching parent row, so parent
                // rows must be added before their children.
                Relations.Add("PFUNC_PFDEPEND", func.PrimaryKey, new[] { dep.Columns["CODCOLIGADA"], dep.Columns["CHAPA"] });
            }
        }

        private static FuncionarioDataSet CriaDataSet()
        {
            // One parent row with two child rows; the second child's NOME is null, so DBNull also
            // goes through the round trip.
            FuncionarioDataSet ds = new FuncionarioDataSet();
            ds.Tables["PFUNC"].Rows.Add(1, "00042", 1234.56m, new DateTime(2020, 3, 1, 8, 30, 0));
            ds.Tables["PFDEPEND"].Rows.Add(1, "00042", 1, "Ana");
            ds.Tables["PFDEPEND"].Rows.Add(1, "00042", 2, DBNull.Value);
            // AcceptChanges marks every row Unchanged, so each row has matching Original and
            // Current versions.
            ds.AcceptChanges();
            return ds;
        }

        /// <summary>Linhas de todas as tabelas, com o estado e os valores originais e atuais.</summary>
        private static string Dump(DataSet ds)
        {
            // Writes one header line per table with column names, column types and primary key,
            // then one line per row.
            StringBuilder sb = new StringBuilder();
            foreach (DataTable table in ds.Tables)
            {
                sb.AppendLine(table.TableName + ": " + string.Join(",", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName + "/" + c.DataType.Name))
                    + " pk=" + string.Join(",", table.PrimaryKey.Select(c => c.ColumnName)));
                foreach (DataRow row in table.Rows)
                {
                    sb.Append(row.RowState);
                    // Only the versions a row actually has are printed: an Added row has no
                    // Original and a Deleted row has no Current, so reading either would throw.
                    foreach (DataRowVersion version in new[] { DataRowVersion.Original, DataRowVersion.Current })
                        if (row.HasVersion(version))
                            sb.Append(" " + version + "=" + string.Join("|", table.Columns.Cast<DataColumn>().Select(c => Convert.ToString(row[c, version], System.Globalization.CultureInfo.InvariantCulture))));
                    sb.AppendLine();
                }
            }
            // Relations are listed last, so a missing relation also makes the dumps differ.
            foreach (DataRelation relation in ds.Relations)
                sb.AppendLine(relation.RelationName + ": " + relation.ParentTable.TableName + "->" + relation.ChildTable.TableName);
            return sb.ToString();
        }

        [Fact]
        public void DataSet_IdaEVoltaPeloJsonDoFrameHtml()
        {
            FuncionarioDataSet ds = CriaDataSet();
            // UseCustomConverters turns on the JSON form that the assertion below inspects.
            var settings = new SOLRITRAJsonSerializerSettings() { UseCustomConverters = true };

            string json = SOLRITRAJsonSerializer.Serialize(ds, settings);
            // The text is deserialized into the concrete typed DataSet, so schema and relation
            // come from its constructor and the JSON only fills rows.
            DataSet dsFromJson = (DataSet)SOLRITRAJsonSerializer.Deserialize(json, ds.GetType(), settings);

            // Uma só linha mestre: objeto com as colunas e a tabela filha aninhada
            Assert.Equal(JTokenType.Array, JObject.Parse(json)["PFDEPEND"].Type);
            // Accepting changes on the result before dumping makes the comparison check schema and
            // values, not the row states set while loading.
            dsFromJson.AcceptChanges();
            Assert.Equal(Dump(ds), Dump(dsFromJson));
        }

        [Fact]
        public void DataSet_IdaEVoltaPeloSerializadorBinario_PreservaEstadosDasLinhas()
        {
            FuncionarioDataSet typed = CriaDataSet();
            // The typed DataSet is merged into a plain DataSet, so schema and rows must travel in
            // the stream and cannot be rebuilt by a constructor.
            DataSet ds = new DataSet("Funcionarios");
            ds.Merge(typed);
            ds.AcceptChanges();
            // These three edits leave one Modified parent row, one Deleted child row and one Added
            // child row. Each state, with its versions, must survive the round trip.
            ds.Tables["PFUNC"].Rows[0]["SALARIO"] = 2000m;
            ds.Tables["PFDEPEND"].Rows[0].Delete();
            ds.Tables["PFDEPEND"].Rows.Add(1, "00042", 3, "Bia");
            // A deleted row stays in the Rows collection, so index 1 is still the second original
            // child and not the newly added row.
            ds.Tables["PFDEPEND"].Rows[1].RowError = "Nome obrigatório";
            // O SQL da leitura vai e volta com a tabela: é com ele que o DbServices grava as alterações
            ds.Tables["PFUNC"].ExtendedProperties["@SQL"] = "SELECT CODCOLIGADA, CHAPA, SALARIO FROM PFUNC";
            // An extended property holding a System.Type checks that Type values are among those
            // the reader accepts.
            ds.Tables["PFUNC"].ExtendedProperties["Tipo"] = typeof(decimal);

            SOLRITRADataSetSerializer serializer = new SOLRITRADataSetSerializer(new NetDataContractSerializer());
            DataSet lido;
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, ds);
                // The stream is rewound after writing, or ReadObject would start at the end and
                // read nothing.
                stream.Position = 0;
                lido = (DataSet)serializer.ReadObject(stream);
            }

            Assert.Equal(Dump(ds), Dump(lido));
            // Row errors do not appear in Dump, so they are checked separately.
            Assert.Equal("Nome obrigatório", lido.Tables["PFDEPEND"].Rows[1].RowError);
            Assert.Equal("SELECT CODCOLIGADA, CHAPA, SALARIO FROM PFUNC", lido.Tables["PFUNC"].ExtendedProperties["@SQL"]);
            Assert.Equal(typeof(decimal), lido.Tables["PFUNC"].ExtendedProperties["Tipo"]);

            // Um valor serializável de tipo que não é do produto não é lido
            ds.Tables["PFUNC"].ExtendedProperties["Texto"] = new StringBuilder("texto");
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.WriteObject(stream, ds);
                stream.Position = 0;
                // ThrowsAny also accepts subclasses of SerializationException.
                Assert.ThrowsAny<SerializationException>(() => serializer.ReadObject(stream));
            }
        }

        [Fact]
        public void SerializadorDaOperacao_LeOsTiposDoProdutoESoEles()
        {
            // The behavior is built on a bare operation and contract description, without a
            // running service, so only its serializer factory is tested.
            var comportamento = new SOLRITRACustomSerializerOperationBehavior(new OperationDescription("Operacao", new ContractDescription("Contrato")));
            Func<Type, object, object> idaEVolta = (tipo, valor) =>
            {
                // The null argument is passed as the known-types list to CreateSerializer.
                XmlObjectSerializer serializer = comportamento.CreateSerializer(tipo, "valor", "http://tempuri.org/", null);
                using (MemoryStream stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, valor);
                    stream.Position = 0;
                    return serializer.ReadObject(stream);
                }
            };

            Assert.Equal(Dump(CriaDataSet()), Dump((DataSet)idaEVolta(typeof(DataSet), CriaDataSet())));
            // A declared type of object forces the serializer to carry the runtime type in the
            // stream. The product's transport type comes back with its field intact.
            Assert.Equal("Acao", ((ParamsProcTests.Transporte)idaEVolta(typeof(object), new ParamsProcTests.Transporte { ActionModule = "Acao" })).ActionModule);
            // The same declared type with a non-product runtime type is refused. The serializer
            // therefore filters by the type found in the stream, not by the declared type.
            Assert.Throws<SerializationException>(() => idaEVolta(typeof(object), new StringBuilder("texto")));
        }
    }
}
