/*
 * Checks, without a database, what SOLRITRADataServer.GetLookupValues returns for a DataSet. A
 * nested subclass calls the method from a derived class, and a helper builds a one-table DataSet
 * with or without a row. Each test passes a list of field names and compares the object array that
 * comes back.
 */
using System;
using System.Data;
using GARMEREL.Lib.Server;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Regras do SOLRITRADataServer que não dependem de banco: valores devolvidos pelo ReadLookupValues.
    /// </summary>
    public class DataServerTests
    {
        /// <summary>
        /// Its only job is to reach GetLookupValues, which the tests can only call from a class
        /// derived from SOLRITRADataServer.
        /// </summary>
        private class DataServerFake : SOLRITRADataServer
        {
            public static object[] Values(DataSet dataSet, string[] resultFields)
            {
                return GetLookupValues(dataSet, resultFields);
            }
        }

        /// <summary>
        /// When withRow is false the table keeps its three columns but has no rows. The single row
        /// stores DBNull in CGC, as a database null would appear.
        /// </summary>
        private static DataSet NewLookupDataSet(bool withRow)
        {
            DataSet dataSet = new DataSet();
            DataTable table = dataSet.Tables.Add("GCOLIGADA");
            table.Columns.Add("CODCOLIGADA", typeof(int));
            table.Columns.Add("NOME", typeof(string));
            table.Columns.Add("CGC", typeof(string));
            if (withRow)
                table.Rows.Add(5, "Coligada 5", DBNull.Value);
            return dataSet;
        }

        [Fact]
        public void ReadLookupValues_RetornaOsCamposNaOrdemPedida()
        {
            // The field " CODCOLIGADA " has spaces around it and still resolves to 5. Values come
            // back in the requested order, not in column order.
            object[] values = DataServerFake.Values(NewLookupDataSet(true), new[] { "NOME", " CODCOLIGADA " });

            Assert.Equal(new object[] { "Coligada 5", 5 }, values);
        }

        [Fact]
        public void ReadLookupValues_CampoInexistenteOuNuloVemNull()
        {
            object[] values = DataServerFake.Values(NewLookupDataSet(true), new[] { "CGC", "NAOEXISTE", "CODCOLIGADA" });

            // A DBNull value and an unknown column both come back as null in their slot, and the
            // lookup does not throw.
            Assert.Equal(new object[] { null, null, 5 }, values);
        }

        [Fact]
        public void ReadLookupValues_SemCamposRetornaTodasAsColunas()
        {
            // With a null field list, every column comes back in table order, and DBNull still
            // becomes null.
            object[] values = DataServerFake.Values(NewLookupDataSet(true), null);

            Assert.Equal(new object[] { 5, "Coligada 5", null }, values);
        }

        [Fact]
        public void ReadLookupValues_SemRegistroRetornaNull()
        {
            // A table with no row and a DataSet with no table both return null, not an empty
            // array.
            Assert.Null(DataServerFake.Values(NewLookupDataSet(false), new[] { "NOME" }));
            Assert.Null(DataServerFake.Values(new DataSet(), new[] { "NOME" }));
        }
    }
}
