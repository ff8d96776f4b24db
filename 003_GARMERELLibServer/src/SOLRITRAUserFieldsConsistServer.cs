using System;
using System.Data;

using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Server;

namespace GARMEREL.Lib.Server
{
	///<summary>
	/// <summary>
	/// Implementação do Servidor de Serviços para consultas/manutenção dos parâmetros da ferramenta de Propriedades de Campo.
	/// </summary>
	///</summary>
	[SOLRITRAServerInfo("", "")]
	[SOLRITRAServerSecurityInfo(typeof(GARMEREL.Lib.Server.Properties.Resources), "SLibCaptionUFDataPropsTabelasDinamicas", SOLRITRASecurityType.Global, 0)]
	[SOLRITRASecurityFilter]
	public class SOLRITRAUserFieldsConsistServer: SOLRITRADataServer, IRMSServerAutoRegister
	{
		
		///<summary>
		/// Obtem uma estrutura de dados NOVA que será utilizada pelas operações de leitura. O código específico deve tão somente criar
		/// o <see cref="DataSet"/> e inserir as tabelas correspondentes dentro do mesmo. Para esta operação não é necessário criar as colunas individuais.
		/// </summary>
		/// <param name="dataSet">Conjunto de dados que vai receber as tabelas, mas sem as colunas individuais.</param>
		protected override void DoGetDataSet(out DataSet dataSet)
		{
			dataSet = new DataSet();
		}



		///<summary>
		/// Realiza a leitura da visão do produto. A visão corresponde a uma ou mais 
		/// tabelas do DataSet recebido, que serão exibidas e editadas como "uma tela". Também
		/// possibilita acesso as tabelas/ vizões secundárias, que podem ser requisitadas pelo
		/// aplicativo cliente via <see cref="IRMSDataClient.ReadRecords">ReadRecords</see> a qualquer momento.
		/// </summary>
		/// <param name="dataSet">Conjunto de dados vazios para receber os resultados da pesquisa.</param>
		/// <param name="filter">Array de valores que corresponde ao filtro da visão.</param>
		/// <param name="ownerData">Não utilizado.</param>
		protected override void DoReadView(DataSet dataSet, object[] filter, object ownerData)
		{
			// Obtem o registro
			DBS.QueryFill(dataSet, "GDINAM", "SELECT CODCOLIGADA, APLICACAO, NOMETABELA, CODIGO, FINALIDADE, DESCRICAO FROM GDINAM (NOLOCK)", 0, 0, filter);

			// Alimenta as propriedades
			DataTable mainTable = dataSet.Tables[0];

			// Define a chave primária
			mainTable.PrimaryKey = new DataColumn[3] { mainTable.Columns["CODCOLIGADA"], mainTable.Columns["APLICACAO"], mainTable.Columns["CODIGO"] };

			DataProps.SetProps(mainTable, TabProps.Caption, Properties.Resources.SLibCaptionUFDataPropsTabelasDinamicas,
										  TabProps.PrimaryKeys, "CODCOLIGADA;APLICACAO;CODIGO");

			// Configura o campo Coligada
			DataProps.SetProps(mainTable, "CODCOLIGADA", ColProps.HideAlways, false,																					  
										 ColProps.LookupCaption,   Properties.Resources.SLibCaptionUFDataPropsColigada);

			// Configura o campo Aplicacao
			DataProps.SetProps(mainTable, "APLICACAO", ColProps.HideAlways, false,
													   ColProps.LookupCaption,   Properties.Resources.SLibCaptionUFDataPropsAplicacao);
			
			// Configura o campo Tabela
			DataProps.SetProps(mainTable, "NOMETABELA", ColProps.HideAlways, false,																					  
													   ColProps.LookupCaption,   Properties.Resources.SLibCaptionUFDataPropsTabela);

            // Configura o campo Codigo
            DataProps.SetProps(mainTable, "CODIGO", ColProps.LookupCaption, Properties.Resources.SLibCaptionUFDataPropsCodigo);

            DataProps.SetProps(mainTable, "FINALIDADE", ColProps.LookupCaption, Properties.Resources.SLibCaptionUFDataPropsFinalidade);

			// Configura o campo Descricao
			DataProps.SetProps(mainTable, "DESCRICAO", ColProps.LookupCaption, Properties.Resources.SLibCaptionUFDataPropsDescricao);
		}

        private string GetSQLStatement(string baseTable, int codColigada, string aplicacao, string tableName)
        {
            CheckDynamicTableIsValid(baseTable);

            SOLRITRAUserFieldsUtils utils = this.CreateModule<SOLRITRAUserFieldsUtils>();
            utils.DBS = DBS;
            string sql = "SELECT " + utils.GetColumnsOfTable(baseTable) + " FROM " + baseTable + " (NOLOCK)";
            using (DataSet tmpSet = new DataSet())
            {
                DBS.QueryFill(tmpSet, "TABELA", sql + " WHERE 1 = 2", 0, 0, null);

                string where = "WHERE";
                if (tmpSet.Tables[0].Columns.Contains("CODCOLIGADA"))
                {
                    sql += " WHERE (CODCOLIGADA = " + codColigada + " OR CODCOLIGADA = 0)";
                    where = "AND";
                }

                if (tmpSet.Tables[0].Columns.Contains("APLICACAO"))
                {
                    sql += " " + where + " APLICACAO = '" + (aplicacao ?? string.Empty).Replace("'", "''") + "'";
                    where = "AND";
                }

                if (tmpSet.Tables[0].Columns.Contains("CODTABELA"))
                {
                    sql += " " + where + " CODTABELA = '" + (tableName ?? string.Empty).Replace("'", "''") + "'";
                    where = "AND";
                }
                if (string.Compare(where, "AND") == 0) sql += " /*and*/"; else sql += " /*where*/";
            }

            return sql;
        }
        /// <summary>
        /// Realiza a leitura do registro primário do produto. O registro primário corresponde a uma ou mais 
        /// tabelas do DataSet recebido, que serão exibidas e editadas como "uma tela". Também
        /// possibilita acesso as tabelas/ vizões secundárias, que podem ser requisitadas pelo
        /// aplicativo cliente via <see cref="IRMSDataClient.ReadRecords">ReadRecords</see> a qualquer momento.
        /// </summary>
        /// <param name="dataSet">Conjunto de dados vazios para receber os resultados da pesquisa.</param>
        /// <param name="primaryKey">Os valores da chave primária do DataSet.</param>
        /// <param name="ownerData">Dados definidos pela aplicação no SOLRITRADataInfo.OwnerData.</param>
        protected override void DoReadRecord(DataSet dataSet, object[] primaryKey, object ownerData)
        {
            string baseTable = Convert.ToString(ownerData);
            int codColigada = Convert.ToInt32(primaryKey[0]);
            string aplicacao = Convert.ToString(primaryKey[1]);
            string tableName = Convert.ToString(primaryKey[2]);

            string sqlStatement = GetSQLStatement(baseTable, codColigada, aplicacao, tableName);

            DBS.QueryFill(dataSet, baseTable, sqlStatement, 0, 0, null);

            if (dataSet.Tables[0].Columns.Contains("CODCOLIGADA")) DataProps.SetProps(dataSet.Tables[0], "CODCOLIGADA", ColProps.HideAlways, false, ColProps.ReadOnly, false);
            if (dataSet.Tables[0].Columns.Contains("APLICACAO")) DataProps.SetProps(dataSet.Tables[0], "APLICACAO", ColProps.HideAlways, false, ColProps.ReadOnly, false);
            if (dataSet.Tables[0].Columns.Contains("CODTABELA")) DataProps.SetProps(dataSet.Tables[0], "CODTABELA", ColProps.HideAlways, false, ColProps.ReadOnly, false);
            if (dataSet.Tables[0].Columns.Contains("PODEALTERAR")) DataProps.SetProps(dataSet.Tables[0], "PODEALTERAR", ColProps.HideAlways, false, ColProps.ReadOnly, false);
            DataProps.SetProps(dataSet.Tables[0], "CODINTERNO", ColProps.HideAlways, false, ColProps.ReadOnly, false);
            DataProps.SetProps(dataSet.Tables[0], "CODCLIENTE", ColProps.LookupCaption, Properties.Resources.SLibCaptionUFDataPropsCodigo);
            DataProps.SetProps(dataSet.Tables[0], "DESCRICAO", ColProps.LookupCaption, Properties.Resources.SLibCaptionUFDataPropsDescricao);
            
            DBS.QueryFill(dataSet, "GDINAM", "SELECT CODCOLIGADA, APLICACAO, CODIGO, FINALIDADE, DESCRICAO, NOMETABELA FROM GDINAM (NOLOCK) WHERE CODCOLIGADA = :COLIGADA AND APLICACAO = :APLICACAO AND CODIGO = :TABELA", primaryKey);
        }

		/// <summary>
		///Executa a persistência dos dados da visão do produto. 
		/// A visão corresponde às tabelas do DataSet recebido que serão exibidas
		/// e editadas como "uma tela". Também possibilita o salvamento das tabelas/visões 
		/// secundárias.
		/// </summary>
		/// <param name="dataSet"> Conjunto de dados que deverão ser persistidos.</param>
		/// <param name="rowsAffected">Número de linhas afetadas pela persistência.</param>
		/// <param name="ownerData"> Dados definidos pela aplicação no SOLRITRADataInfo.OwnerData</param>
		protected override void DoSaveRecord(DataSet dataSet, out int rowsAffected, object ownerData)
		{                                    
			if ((dataSet.Tables["GDINAM"].Rows.Count > 0 )&&(dataSet.Tables["GDINAM"].Rows[0].RowState == DataRowState.Deleted))
			{
				foreach (DataRow dataRow in dataSet.Tables[0].Rows)
				{
					if (dataRow.RowState != DataRowState.Deleted) dataRow.Delete();
				}

				rowsAffected = DBS.QueryUpdate(dataSet, dataSet.Tables[0].TableName);
				rowsAffected += DBS.QueryUpdate(dataSet, "GDINAM");
			}
			else
			{				
				rowsAffected = DBS.QueryUpdate(dataSet, "GDINAM");
				rowsAffected += DBS.QueryUpdate(dataSet, dataSet.Tables[0].TableName);
			}
		}


        protected override void DoReadLookupView(DataSet dataSet, object[] filter, object ownerData)
        {
            string aliasName = Convert.ToString(ownerData); // Tabela Base

            CheckDynamicTableIsValid(aliasName);

            SOLRITRAUserFieldsUtils utils = this.CreateModule<SOLRITRAUserFieldsUtils>();
            utils.DBS = DBS;
            string sql = "SELECT " + utils.GetColumnsOfTable(aliasName) + " FROM " + aliasName + " (NOLOCK) /*where*/";

            DBS.QueryFill(dataSet, aliasName, sql, 0, 0, filter);

            if (dataSet.Tables[0].Columns.Contains("CODCOLIGADA")) DataProps.SetProps(dataSet.Tables[0], "CODCOLIGADA", ColProps.HideAlways, false, ColProps.ReadOnly, false);
            if (dataSet.Tables[0].Columns.Contains("APLICACAO")) DataProps.SetProps(dataSet.Tables[0], "APLICACAO", ColProps.HideAlways, false, ColProps.ReadOnly, false);
            if (dataSet.Tables[0].Columns.Contains("CODTABELA")) DataProps.SetProps(dataSet.Tables[0], "CODTABELA", ColProps.HideAlways, false, ColProps.ReadOnly, false);
            if (dataSet.Tables[0].Columns.Contains("PODEALTERAR")) DataProps.SetProps(dataSet.Tables[0], "PODEALTERAR", ColProps.HideAlways, false, ColProps.ReadOnly, false);
            DataProps.SetProps(dataSet.Tables[0], "CODINTERNO", ColProps.HideAlways, false, ColProps.ReadOnly, false);
            DataProps.SetProps(dataSet.Tables[0], "CODCLIENTE", ColProps.LookupCaption, Properties.Resources.SLibCaptionUFDataPropsCodigo);
            DataProps.SetProps(dataSet.Tables[0], "DESCRICAO", ColProps.LookupCaption, Properties.Resources.SLibCaptionUFDataPropsDescricao);

            string caption = Convert.ToString(DBS.QueryValue(null,
                                    @"SELECT DESCRICAO
                                               FROM GDIC (NOLOCK)
                                               WHERE COLUNA = '#' AND TABELA = :TABELA", aliasName));

            DataProps.SetProps(dataSet.Tables[0], TabProps.Caption, caption);
        }
        protected override void DoReadLookupValues(DataSet dataSet, string resultFields, object[] filter, object ownerData)
        {
            string aliasName = Convert.ToString(ownerData); // Tabela Base

            CheckDynamicTableIsValid(aliasName);

            SOLRITRAUserFieldsUtils utils = this.CreateModule<SOLRITRAUserFieldsUtils>();
            utils.DBS = DBS;
            string sql = "SELECT " + utils.GetColumnsOfTable(aliasName) + " FROM " + aliasName + " (NOLOCK) /*where*/";

            DBS.QueryFill(dataSet, aliasName, sql, 0, 0, filter);
        }
        #region Auxiliar Methods

        private void CheckDynamicTableIsValid(string TableName)
        {
            bool isValid = false;
            try
            {
                if (!string.IsNullOrEmpty(TableName))
                {
                    string sql = "SELECT NomeTabela FROM GDINAM (NOLOCK) WHERE Upper(NomeTabela)=:NomeTabela";
                    string table = Convert.ToString(DBS.QueryValue(null, sql, TableName.ToUpper()));
                    if (!string.IsNullOrEmpty(table))
                        isValid = true;
                }
            }
            catch
            {
                isValid = false;
            }

            if (!isValid)
                throw new SOLRITRAApplicationException(GARMEREL.Lib.Server.Properties.Resources.SLibValidTabelaDinamicaInvalida);

        }

        #endregion

    }

} // RM.Lib.Server
