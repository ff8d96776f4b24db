using System;
using System.Data;
using System.ServiceModel;

namespace GARMEREL.Lib.Interfaces
{
	[ServiceContract(Namespace = "http://www.valrelin.com/")]
	public interface IRMSDictionaryDataBase : IRMSModule, IDisposable
	{
		// fills the dataset passed in the parameter with the dictionary information for the given table
		// the table param has the following structure: TABELA.XPTO.STORAGE
		// TABELA = Name of the table
		// XPTO = Name of the database DSN
		// STORAGE = (0 FOR SQL, 1 FOR FULL, ACCESS, SYBASE...)	
		// tableName parameter can be used to find a sub-set of tables in the DB
		[OperationContract]
		void FillGDicTable(DataSet dsTableDictionary, string tablenameDataSet, string tableNameFilter);
        // Monta dataset passado via parametro de acordo com o filtro
        [OperationContract]
        DataSet LoadTableDictionary(DataSet dsTableDic, string tableNameFilter);
		// Retorna a lista de tabelas do sistema para esse codsistema
        [OperationContract]
		DataSet GetTableList();
		// Retorna a lista de tabelas do sistema para esse codsistema
        [OperationContract]
		DataSet GetTableList(string tableNameFilter);
		// Lista as colunas da tabela
        [OperationContract]
		DataSet GetTableColumns(string tableNameFilter);
		// Log das Tabelas Filhas
        [OperationContract]
		DataSet GetTableChilds(string tableNameFilter); 
    }
}
