/*
 * Loads the complementary field definitions of one table from GDEFCOMPL and exposes them as an
 * enumerable list. The filter comes from properties that the context fills in and that TableName
 * must complete before LoadFields. LoadFields either uses the caller's database access as is, or
 * opens and closes a connection of its own for the authenticated user. Each load replaces the
 * previous contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Campos complementares de uma tabela (GDEFCOMPL), da coligada informada e os globais (coligada 0),
    /// na ordem de cadastro.
    /// </summary>
    public class SOLRITRAUserFields : IEnumerable<SOLRITRAUserField>, IDisposable
    {
        #region Variáveis

        /// <summary>
        /// Keeps the rows in the query's ORDEM order. It is emptied by reloads and by Dispose.
        /// </summary>
        private readonly List<SOLRITRAUserField> _fields = new List<SOLRITRAUserField>();

        #endregion

        #region Construtores

        public SOLRITRAUserFields(SOLRITRAContext context)
        {
            Context = context;
            // With a null context, CodColigada stays 0 and CodAplicacao stays null. With 0, the
            // filter matches only the global rows.
            if (context != null)
            {
                CodColigada = context.CodColigada;
                CodAplicacao = context.CodSistema;
            }
        }

        #endregion

        #region Propriedades

        public SOLRITRAContext Context { get; private set; }

        /// <summary>
        /// Tabela complementar (GDEFCOMPL.TABDADOS).
        /// </summary>
        public string TableName { get; set; }

        public int CodColigada { get; set; }

        /// <summary>
        /// Sistema dos campos (GDEFCOMPL.APLICACAO).
        /// </summary>
        public string CodAplicacao { get; set; }

        /// <summary>
        /// Reflects only the last load, and is zero after Dispose.
        /// </summary>
        public int Count
        {
            get { return _fields.Count; }
        }

        #endregion

        #region Carga

        /// <summary>
        /// Carrega os campos da tabela. Sem acesso a banco informado, usa a conexão do usuário autenticado.
        /// </summary>
        /// <param name="dbs">Acesso a banco, ou null.</param>
        public void LoadFields(IDbServices dbs)
        {
            // Checked before any connection is opened.
            if (string.IsNullOrWhiteSpace(TableName))
                throw new InvalidOperationException("Informe a tabela dos campos complementares (TableName).");

            // The caller's access is not opened or closed here, so its connection must already be
            // usable.
            if (dbs != null)
            {
                LoadFieldsFrom(dbs);
                return;
            }

            // The finally block closes the connection even when the query throws, and the using
            // block then disposes the services.
            using (IDbServices ownDbs = DbAliasHelper.CreateDbServices(SOLRITRAContextManager.Principal))
            {
                ownDbs.OpenConnection();
                try
                {
                    LoadFieldsFrom(ownDbs);
                }
                finally
                {
                    ownDbs.CloseConnection();
                }
            }
        }

        private void LoadFieldsFrom(IDbServices dbs)
        {
            // Clearing first means a failed query leaves the list empty rather than holding the
            // old fields.
            _fields.Clear();

            // Columns from the given company and from company 0 are both returned. The three
            // values are passed in the order of the placeholders.
            using (DataTable table = dbs.QuerySelect("GDEFCOMPL",
                @"SELECT NOMECOLUNA, DESCRICAO, VALORDEFAULT FROM GDEFCOMPL
                   WHERE (CODCOLIGADA = :CODCOLIGADA OR CODCOLIGADA = 0) AND APLICACAO = :APLICACAO AND TABDADOS = :TABDADOS
                   ORDER BY ORDEM", CodColigada, CodAplicacao, TableName))
            {
                foreach (DataRow row in table.Rows)
                {
                    // An empty default is stored as null, so null is the only "no default" value.
                    string defaultValue = SOLRITRAConvert.ToString(row["VALORDEFAULT"]);
                    _fields.Add(new SOLRITRAUserField(
                        SOLRITRAConvert.ToString(row["NOMECOLUNA"]).Trim(),
                        SOLRITRAConvert.ToString(row["DESCRICAO"]),
                        string.IsNullOrEmpty(defaultValue) ? null : defaultValue));
                }
            }
        }

        #endregion

        #region IEnumerable

        public IEnumerator<SOLRITRAUserField> GetEnumerator()
        {
            // Enumerates the live list, so a reload during enumeration would invalidate the
            // enumerator.
            return _fields.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            // Only clears the list. The object can still be reloaded afterwards.
            _fields.Clear();
        }

        #endregion
    }
}
