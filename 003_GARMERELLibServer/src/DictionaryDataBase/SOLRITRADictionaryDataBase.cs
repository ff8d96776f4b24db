/*
 * Entry point for data dictionary lookups. Table-level lists are read straight from GDIC, using
 * rows whose COLUNA is '#'. Column, key and child queries go to an Oracle or SQL Server
 * implementation chosen from DBS.ProviderType.
 */
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Interfaces;
using System;
using System.Data;

namespace GARMEREL.Lib.Server.DictionaryDataBase
{
    public class SOLRITRADictionaryDataBase : SOLRITRAModule, IRMSDictionaryDataBase
    {
        /// <summary>
        /// Builds a new implementation through CreateObject on every read. Any provider other than
        /// Oracle or MSSql throws NotImplementedException.
        /// </summary>
        private IDictionaryDataBase DictionaryObject
        {
            get
            {
                switch (DBS.ProviderType)
                {
                    case ProviderType.Oracle: return this.CreateObject<OracleDictionaryDataBase>();
                    case ProviderType.MSSql: return this.CreateObject<SqlDictionaryDataBase>();
                    default: throw new NotImplementedException();
                }
            }
        }        

        /// <summary>
        /// Fills the caller's named table with the '#' rows from GDIC for the given table.
        /// </summary>
        public void FillGDicTable(DataSet dsTableDictionary, string tablenameDataSet, string tableNameFilter)
        {
            string SQLComp = @" SELECT TABELA, DESCRICAO, APLICACOES
                        FROM GDIC (NOLOCK)
                       WHERE TABELA = :TABELA
                         AND COLUNA = '#' ";

            base.DBS.QueryFill(dsTableDictionary, tablenameDataSet, SQLComp, tableNameFilter);
        }

        public virtual DataSet LoadTableDictionary(DataSet dsTableDic, string tableNameFilter)
        {
            return DictionaryObject.GetTableDictionary(dsTableDic, tableNameFilter);
        }

        /// <summary>
        /// Passes an empty string, which the overload treats as no filter.
        /// </summary>
        public DataSet GetTableList()
        {
            return GetTableList(string.Empty);
        }
        /// <summary>
        /// A null or empty filter lists every '#' row. Otherwise the :TABELA condition is appended
        /// and the filter is passed as its value.
        /// </summary>
        public DataSet GetTableList(string tableNameFilter)
        {
            DataSet dsList = new DataSet();

            string SQLComp = @" SELECT TABELA, DESCRICAO
                        FROM GDIC (NOLOCK) 
                       WHERE COLUNA = '#' ";

            if (!string.IsNullOrEmpty(tableNameFilter))
            {
                SQLComp += " AND TABELA = :TABELA ";
                DBS.QueryFill(dsList, "Dictionary", SQLComp, tableNameFilter);
            }
            else
                DBS.QueryFill(dsList, "Dictionary", SQLComp);            

            return dsList;
        }                

        public DataSet GetTableColumns(string tableNameFilter)
        {
            return DictionaryObject.GetColumnsDictionary(tableNameFilter);
        }                

        public DataSet GetTableChilds(string tableNameFilter)
        {
           return DictionaryObject.GetTableChilds(tableNameFilter);
        }
    }
}
