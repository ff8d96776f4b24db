using System;
using System.Data;
using System.Text.RegularExpressions;
using GARMEREL.Lib;
using GARMEREL.Lib.SOLRITRAParts;
using GARMEREL.Lib.Server.Properties;
using GARMEREL.Lib.Server.CrcBase;

namespace GARMEREL.Lib.Server.SOLRITRAParts
{
	#region Declaração da classe de servidor

	/// <summary>
	/// Classe de tratamento do servidor dos painéis do usuário
	/// </summary>
	[SOLRITRADisableWebService]
	[SOLRITRAServerInfo("", "")]
	[SOLRITRAServerSecurityInfo(typeof(Resources), "SLibServerRMParts", "G", 0)]
	[SOLRITRASecurityFilter()]
	public class SOLRITRAPartsServer : SOLRITRADataServer, IRMSPartsServer
	{
		#endregion

		#region Tratadores sobrecarregados - Início

		#region DoGetDataSet
		/// <summary>
		/// Retorna uma referência a um DataSet que será usado pelos métodos DoReadView e DoReadRecord.
		/// </summary>
		/// <param name="dataSet">DataSet de manipulação do CRUD.</param>
		protected override void DoGetDataSet(out DataSet dataSet)
		{
			dataSet = new SOLRITRAPartsDetail();
		}
        #endregion

        #region DoReadView
        /// <summary>
        /// Traz os registros de acordo com o filtro no DataSet.
        /// </summary>
        /// <param name="dataSet">DataSet de manipulação do CRUD.</param>
        /// <param name="filter">Filtro passado pelo GridView, caso não passado nada é null.</param>
        /// <param name="ownerData">Alguma informação que você tenha passado para a Framework Cliente/Servidor na hora que pediu para o DataServer se conectar com o Server.</param>
        protected override void DoReadView(DataSet dataSet, object[] filter, object ownerData)
		{
			InitServer();

			DBS.QueryFill(dataSet, "GPARTSUSR", @"SELECT  CODCOLIGADA, CODUSUARIO, CODGUIA, NOME, PINDEX, CODSISTEMA, VERSAO
          FROM    GPARTSUSR (NOLOCK)
          /*WHERE*/", 0, 0, filter);

		}
		#endregion

		#region DoReadRecord
		/// <summary>
		/// Traz os cenários do usuário corrente, com seus painéis e parâmetros.
		/// </summary>
		/// <param name="dataSet">DataSet de manipulação do CRUD.</param>
		/// <param name="primaryKey">Valores que compõem a chave primária.</param>
		/// <param name="ownerData">Código da guia a ser lida, ou null para todas.</param>
		protected override void DoReadRecord(DataSet dataSet, object[] primaryKey, Object ownerData)
		{
			InitServer();

			string sOwnerData = "";
             if (ownerData != null) 
                 sOwnerData = " AND CODGUIA = :CODGUIA";

			object[] headerParams = ownerData != null
				? new object[] { Context.CodColigada, Context.CodUsuario, Context.CodSistema, ownerData }
				: new object[] { Context.CodColigada, Context.CodUsuario, Context.CodSistema };
			object[] detailParams = ownerData != null
				? new object[] { Context.CodColigada, Context.CodUsuario, ownerData }
				: new object[] { Context.CodColigada, Context.CodUsuario };

			DBS.QueryFill(dataSet, "GPARTSUSR", @"SELECT CODCOLIGADA, CODUSUARIO, CODGUIA, NOME, PINDEX, CODSISTEMA,
        GUID, VERSAO, CONTROLE 
        FROM GPARTSUSR (NOLOCK)
        WHERE CODCOLIGADA = :CODCOLIGADA 
          AND CODUSUARIO = :CODUSUARIO
          AND ((CODSISTEMA IS NULL) OR (CODSISTEMA = :CODSISTEMA))" + sOwnerData, headerParams);

			DBS.QueryFill(dataSet, "GPARTSUSRPART", @"SELECT CODCOLIGADA, CODUSUARIO, CODGUIA,
        CODPART, TIPOPART, X, Y, WIDTH, HEIGHT, WINDOWSTATE
        FROM GPARTSUSRPART (NOLOCK)
        WHERE CODCOLIGADA = :CODCOLIGADA 
          AND CODUSUARIO = :CODUSUARIO" + sOwnerData + " ORDER BY X ASC", detailParams);

			DBS.QueryFill(dataSet, "GPARTSUSRPARTPARAM", @"SELECT CODCOLIGADA, CODUSUARIO, CODGUIA,
        CODPART, PKEY, PVALUE
        FROM GPARTSUSRPARTPARAM (NOLOCK)
        WHERE CODCOLIGADA = :CODCOLIGADA 
          AND CODUSUARIO = :CODUSUARIO" + sOwnerData, detailParams);

			CheckCRCCenario(dataSet);
		}
		#endregion

		#region DoSaveRecord
		/// <summary>
		/// Grava os registros da tabela GPARTSUSR.
		/// </summary>
		/// <param name="dataSet">DataSet de manipulação do CRUD.</param>
		/// <param name="rowsAffected">Quantidade de linhas afetadas pela transação.</param>
		protected override void DoSaveRecord(DataSet dataSet, out int rowsAffected, Object ownerData)
		{
			InitServer();
			rowsAffected = DBS.QueryUpdate(dataSet, "GPARTSUSR");
		}
		#endregion

		#region DoReadLookupView
		/// <summary>
		/// Traz os registros de acordo com o filtro no DataSet.
		/// </summary>
		/// <param name="dataSet">DataSet de manipulação do CRUD.</param>
		/// <param name="filter">Filtro passado pelo GridView, caso não passado nada é null.</param>
		/// <param name="ownerData">Alguma informação que você tenha passado para a Framework Cliente/Servidor na hora que pediu para o DataServer se conectar com o Server.</param>
		protected override void DoReadLookupView(DataSet dataSet, object[] filter, object ownerData)
		{
			InitServer();

			DBS.QueryFill(dataSet, "GPARTUSR", @"SELECT  CODCOLIGADA, CODUSUARIO, CODGUIA, NOME, PINDEX, CODSISTEMA
          FROM    GPARTUSR (NOLOCK)
          /*WHERE*/", 0, 0, filter);

		}
		#endregion

		#region DoReadLookupValues
		/// <summary>
		/// Traz os registros de acordo com os parâmetros passados.
		/// </summary>
		/// <param name="dataSet">DataSet de manipulação do CRUD.</param>
		/// <param name="resultFields">Campos que queremos que preencha em dataSet.</param>
		/// <param name="filter">Filtro passado pelo GridView, caso não passado nada é null.</param>
		/// <param name="ownerData">Alguma informação que você tenha passado para a Framework Cliente/Servidor na hora que pediu para o DataServer se conectar com o Server.</param>
		protected override void DoReadLookupValues(DataSet dataSet, string resultFields, object[] filter, object ownerData)
		{
			InitServer();

			DBS.QueryFill(dataSet, resultFields, $"SELECT {ValidateColumnList(resultFields)} FROM GPARTSUSR (NOLOCK) /*WHERE*/"
				, 0, 0, filter);
		}

		private static string ValidateColumnList(string columns)
		{
			if (string.IsNullOrWhiteSpace(columns))
				throw new ArgumentException("Column list is empty.", nameof(columns));
			foreach (string column in columns.Split(','))
				if (!Regex.IsMatch(column.Trim(), @"^(\*|[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?)$"))
					throw new ArgumentException("Invalid column name: " + column.Trim(), nameof(columns));
			return columns;
		}
		#endregion

		#region ExistsInDataBase
		/// <summary>
		/// Retorna true se o registro existir no Banco de Dados.
		/// </summary>
		/// <param name="param">Parâmetros para a procura do registro</param>
		/// <returns>Retorna o status de registro encontrado</returns> 
		public bool ExistsInDataBase(object[] param)
		{
			InitServer();

			return DBS.QueryFind("SELECT 1 FROM GPARTSUSR (NOLOCK) WHERE CODCOLIGADA = :CODCOLIGADA AND CODUSUARIO = :CODUSUARIO AND CODGUIA = :CODGUIA", param);
		}
		#endregion
		#region SetMaxAutoInc
		/// <summary>
		/// Seta o valor do autoinc, para os autoinc que devem ter esta possibilidade
		/// </summary>
		/// <param name="codColigada">Código da coligada corrente</param>
		/// <param name="codSistema">Sistema corrente</param>
		/// <param name="codAutoInc">CodAutoInc</param>
		private void SetMaxAutoInc(int codColigada, string codSistema, string codAutoInc)
		{
			try
			{
				InitServer();
				bool maxAlreadyDefined = DBS.QueryFind(@"
					SELECT VALAUTOINC 
						FROM GAUTOINC (NOLOCK)
					 WHERE CODCOLIGADA = :CODCOLIGADA
						 AND CODSISTEMA  = :CODSISTEMA
						 AND CODAUTOINC  = :CODAUTOINC", codColigada, codSistema, codAutoInc);
				if (!(maxAlreadyDefined))
				{
					int maxFromTable = SOLRITRAConvert.ToInt32(DBS.QueryValue(1, @"
						SELECT MAX(CODGUIA) AS CODGUIA
							FROM GPARTSUSR (NOLOCK) 
						 WHERE CODCOLIGADA = :CODCOLIGADA", codColigada));
					DBS.QueryExec(@"
						INSERT INTO GAUTOINC 
									 ( CODCOLIGADA,  CODSISTEMA,  CODAUTOINC,  VALAUTOINC, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON)
						VALUES (:CODCOLIGADA, :CODSISTEMA, :CODAUTOINC, :VALAUTOINC, 'SYSTEM'    , $DATE       , 'SYSTEM'     , $DATE)",
																			codColigada, codSistema, codAutoInc, maxFromTable);
				}
			}
			catch (Exception ex)
			{
				SOLRITRAException.Throw(Resources.SLibErrorInicializarCodGuiaGAutoInc, ex);
			}
		}
		#endregion

		#region Casting
		protected override void ValidateRow(DataRow row)
		{
			base.ValidateRow(row);

			// Caso esteja criando o registro, passa a criar o GUID
			if (row.RowState != DataRowState.Deleted && row.Table != null && row.Table.TableName.ToUpper() == "GPARTSUSR")
			{
				if (string.IsNullOrEmpty(row["GUID"].ToString()))
				{
					row["GUID"] = Guid.NewGuid();
				}
			}

		}

		protected override void SavingRow(DataRow row)
		{
			base.SavingRow(row);

			if (row.Table.TableName.ToUpper() == "GPARTSUSR" && row.RowState != DataRowState.Deleted)
				CalcCRCCenario(row);
		}
		#endregion

		#region CalcCRCCenario
		/// <summary>
		/// Este método é utilizado para informar ao valor do CRC para um determinado cenário.
		/// </summary>
		/// <param name="dr">Row do cenário</param>
		private void CalcCRCCenario(DataRow dr)
		{
			SOLRITRACrcSecurity crcBase = new SOLRITRACrcSecurity();

			// Calcula o CRC do registro
			short crcCenario = crcBase.CalcCRCCenario(dr);

			dr["CONTROLE"] = crcCenario;
		}
		#endregion
		#region CheckCRCCenario
		/// <summary>
		/// Este método é utilizado para verificar o valor do CRC dos cenários.
		/// </summary>
		/// <param name="dataSet">dataSet com os cenários</param>
		private void CheckCRCCenario(DataSet dataSet)
		{
			if (dataSet.Tables != null && dataSet.Tables["GPARTSUSR"].Rows.Count > 0)
			{
				SOLRITRACrcSecurity crcBase = new SOLRITRACrcSecurity();
				crcBase.SetDbServices(DBS);
				foreach (DataRow dr in dataSet.Tables["GPARTSUSR"].Rows)
					if (dr["CONTROLE"] != System.DBNull.Value && dr.RowState != DataRowState.Deleted)
						if (!crcBase.CheckCRCCenario(dr))
							throw new SOLRITRAApplicationException(Resources.SGlbCRCInvalidoCenario);
			}
		}
		#endregion

        #region Métodos de controle
        public void InsertPartControl(string part, string name, string desc, string codSistema, byte[] image)
		{
			InitServer();
			var dtPart = ReadParts();

			DataRow dtRow = dtPart.NewRow();
			dtRow["PART"] = part;
			dtRow["NOME"] = name;
			dtRow["DESCRICAO"] = desc;
			dtRow["SISTEMA"] = codSistema;
			dtPart.Rows.Add(dtRow);

			SaveParts(dtPart);
		}

		public void RemovePartControl(string part)
		{
			InitServer();
			var dtPart = ReadParts();
			var foundRowsPart = dtPart.Select(string.Format("PART = '{0}'", part?.Replace("'", "''")));

			if (foundRowsPart.Length > 0)
				foundRowsPart[0].Delete();

			SaveParts(dtPart);
		}

		public System.Data.DataTable ReadParts()
		{
			InitServer();
			return DBS.QuerySelect("GPART", @"SELECT PART, NOME, SISTEMA, DESCRICAO FROM GPART (NOLOCK)");
		}

		public void SaveParts(DataTable dtPart)
		{
			InitServer();
			DBS.QueryUpdate(dtPart);
		}

		#endregion
		#region Outros métodos
		public DataTable GetUserParts(int codColigada, string codUsuario)
		{
			InitServer();
			return DBS.QuerySelect("GPARTSUSR", @"
        SELECT CODCOLIGADA, CODUSUARIO, CODGUIA, NOME, PINDEX
        FROM GPARTSUSR (NOLOCK)
        WHERE CODCOLIGADA = :CODCOLIGADA
          AND CODUSUARIO = :CODUSUARIO", codColigada, codUsuario);
		}

		public int GetMaxCodGuia(int codColigada)
		{
			SetMaxAutoInc(codColigada, "G", "CODGUIA");
			using (IRMSAutoInc autoinc = SOLRITRAFluentFactory.Current.SOLRITRAAutoIncBase(DBS, true))
			{
				return autoinc.GetNewValue("G", codColigada, "CODGUIA", "GPARTSUSR", "CODGUIA");
			}
		}
		#endregion
	}
	#endregion
}
