/*
 * Builds an in-memory schema for the RSS reader: one DataSet holding five tables, each with its
 * columns and a primary key, all created in the constructor. After the schema is complete, a
 * properties object is built over the same DataSet, so the display settings are applied only once
 * every table and column exists.
 */
using System;
using System.Data;

namespace GARMEREL.Lib.RSSReader
{
    /// <summary>
    /// DataSet tipado do leitor de RSS: os canais e itens vistos pelo usuário (RSSCanalView, RSSItemView) e as
    /// tabelas do banco que o leitor lê (GCANALRSSVIEW, GRSSCANALUSUARIO, GRSSCONFIGUSUARIO, GRSSITEMUSUARIO).
    /// As propriedades de exibição são as de <see cref="RMSRSSReaderProps"/>.
    /// </summary>
    [Serializable]
    public class RMSRSSReader : DataSet
    {
        /// <summary>
        /// Tables are added in a fixed order, so each table's index in Tables depends on that
        /// order. Each table's PrimaryKey is set only after its key columns have been added.
        /// </summary>
        public RMSRSSReader()
        {
            DataSetName = "RMSRSSReader";

            #region RSSItemView
            // RSSItemView is keyed by URL, not by IDITEM. Adding two rows with the same URL raises
            // a constraint error, and Rows.Find looks items up by their link.
            DataTable table = Tables.Add("RSSItemView");
            table.Columns.Add("IDCANAL", typeof(int));
            table.Columns.Add("IDITEM", typeof(int));
            table.Columns.Add("TITULO", typeof(string));
            DataColumn url = table.Columns.Add("URL", typeof(string));
            table.Columns.Add("DESCRICAO", typeof(string));
            table.Columns.Add("DATAPUBLICACAO", typeof(DateTime));
            table.Columns.Add("STATUS", typeof(int));
            table.Columns.Add("GUID", typeof(string));
            // Setting PrimaryKey makes the URL column unique and disallows nulls, so every item
            // row must carry a URL.
            table.PrimaryKey = new[] { url };
            #endregion

            #region RSSCanalView
            // The table variable is reused for each table. RSSCanalView allows one row per
            // IDCANAL.
            table = Tables.Add("RSSCanalView");
            DataColumn idCanal = table.Columns.Add("IDCANAL", typeof(int));
            table.Columns.Add("TITULO", typeof(string));
            table.Columns.Add("URLCANAL", typeof(string));
            table.Columns.Add("DESCRICAO", typeof(string));
            table.Columns.Add("IMAGEMTITULO", typeof(string));
            table.Columns.Add("IMAGEMURL", typeof(string));
            table.Columns.Add("IMAGEMLINK", typeof(string));
            table.Columns.Add("SIGNURL", typeof(string));
            table.Columns.Add("LOGIN", typeof(string));
            table.Columns.Add("SENHA", typeof(string));
            table.Columns.Add("ENVIAREMAIL", typeof(string));
            table.Columns.Add("TITULOCANAL", typeof(string));
            // ERROR is the only bool column here, while flags such as ENVIAREMAIL and FAVORITO are
            // stored as strings.
            table.Columns.Add("ERROR", typeof(bool));
            table.Columns.Add("SINCRONIZARCANAL", typeof(string));
            table.Columns.Add("FAVORITO", typeof(string));
            table.PrimaryKey = new[] { idCanal };
            #endregion

            #region GCANALRSSVIEW
            // GCANALRSSVIEW has a composite key, CODCOLIGADA followed by ID, so the same ID can
            // repeat under different CODCOLIGADA values. Rows.Find needs both values, in that
            // order.
            table = Tables.Add("GCANALRSSVIEW");
            table.Columns.Add("CODCOLIGADA", typeof(short));
            DataColumn id = table.Columns.Add("ID", typeof(int));
            table.Columns.Add("TITULO", typeof(string));
            table.Columns.Add("DESCRICAO", typeof(string));
            table.Columns.Add("URL", typeof(string));
            table.Columns.Add("IDIMAGEM", typeof(int));
            table.Columns.Add("IMAGEM", typeof(byte[]));
            table.PrimaryKey = new[] { table.Columns["CODCOLIGADA"], id };
            #endregion

            #region GRSSCANALUSUARIO
            table = Tables.Add("GRSSCANALUSUARIO");
            // idCanal is reassigned to this table's own IDCANAL column, because a primary key can
            // only use columns of the table it belongs to.
            idCanal = table.Columns.Add("IDCANAL", typeof(int));
            table.Columns.Add("CODUSUARIO", typeof(string));
            table.Columns.Add("URLCANAL", typeof(string));
            table.Columns.Add("LOGIN", typeof(string));
            table.Columns.Add("SENHA", typeof(string));
            table.Columns.Add("ENVIAREMAIL", typeof(string));
            table.Columns.Add("TITULOCANAL", typeof(string));
            table.Columns.Add("SINCRONIZARCANAL", typeof(string));
            table.Columns.Add("FAVORITO", typeof(string));
            table.PrimaryKey = new[] { idCanal };
            #endregion

            #region GRSSCONFIGUSUARIO
            table = Tables.Add("GRSSCONFIGUSUARIO");
            // One configuration row is allowed per CODUSUARIO.
            DataColumn codUsuario = table.Columns.Add("CODUSUARIO", typeof(string));
            table.Columns.Add("TEMPOREFRESH", typeof(int));
            table.Columns.Add("TEMPOPOPUP", typeof(int));
            table.Columns.Add("PROXYENDERECO", typeof(string));
            table.Columns.Add("PROXYPORTA", typeof(int));
            table.Columns.Add("INICIARAOLOGAR", typeof(string));
            table.PrimaryKey = new[] { codUsuario };
            #endregion

            #region GRSSITEMUSUARIO
            table = Tables.Add("GRSSITEMUSUARIO");
            // The key is IDITEM alone, even though the table also has CODUSUARIO, so an item id
            // can appear only once in this DataSet.
            DataColumn idItem = table.Columns.Add("IDITEM", typeof(int));
            table.Columns.Add("CODUSUARIO", typeof(string));
            table.Columns.Add("STATUS", typeof(int));
            table.Columns.Add("IDCANAL", typeof(int));
            table.Columns.Add("URL", typeof(string));
            table.Columns.Add("TITULO", typeof(string));
            table.Columns.Add("DESCRICAO", typeof(string));
            table.Columns.Add("DATAPUBLICACAO", typeof(DateTime));
            table.PrimaryKey = new[] { idItem };
            #endregion

            // The instance is not kept: any effect it has comes from its constructor acting on
            // this DataSet.
            new RMSRSSReaderProps(this);
        }
    }
}
