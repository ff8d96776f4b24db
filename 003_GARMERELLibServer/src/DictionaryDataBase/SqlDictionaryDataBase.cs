/*
 * Reads column metadata and foreign-key links for one table from the SQL Server system catalogs
 * (SYSOBJECTS, SYSCOLUMNS, SYSTYPES, SYSINDEXES, SYSREFERENCES) and takes descriptions from the
 * GDIC table. It returns the results as DataSets. Each public method passes a query with a :TABELA
 * placeholder to DBS.QueryFill, followed by the table name. The two column queries also pass
 * DBS.AuditSchemaName for :TVTAUDIT, which drops matching objects that belong to that schema.
 * Every result goes into a DataTable named "Dictionary".
 */
using System;

namespace GARMEREL.Lib.Server.DictionaryDataBase
{
	/// <summary>
	/// All database access goes through the DBS member inherited from SOLRITRAModule, and the
	/// public methods are virtual so a subclass can override them.
	/// </summary>
	public class SqlDictionaryDataBase : SOLRITRAModule, IDictionaryDataBase
	{
		#region Query strings

		/// <summary>
		/// Builds the query for GetTableDictionary, with one row per column in column order. CHAVE
		/// is '@' when the column is a key column of a primary-key index (sysindexes status bit
		/// 0x800), checked for key positions up to KEYCNT, and null otherwise. TIPOFISICO is the
		/// base type and TIPODEFINIDO is the declared, possibly user-defined, type.
		/// </summary>
		private string GetSqlCamposLoadDictionary()
		{
			String cSql;

			// The left join to GDIC keeps columns that have no dictionary row, and those columns
			// get null DESCRICAO and APLICACOES. Names are cast to VARCHAR(30) and compared case-
			// and accent-insensitively, so only the first 30 characters take part in the match.
			cSql = @"
        SELECT PK.CHAVE,
               C.COLORDER ID,
               C.NAME     NOME,
               GDIC.DESCRICAO,
               PRI.NAME   TIPOFISICO,
               C.ISNULLABLE,
               C.LENGTH   TAMANHO,
               C.PREC     PRECISAO,
               C.SCALE    ESCALA,
               TUSER.NAME TIPODEFINIDO,
               GDIC.APLICACOES
        FROM   SYSOBJECTS O
               JOIN SYSCOLUMNS C
                 ON O.ID = C.ID
               JOIN SYSTYPES PRI
                 ON C.XTYPE = PRI.XUSERTYPE
               JOIN SYSTYPES TUSER
                 ON C.XUSERTYPE = TUSER.XUSERTYPE
               LEFT JOIN GDIC (NOLOCK)
                 ON CAST(O.NAME AS VARCHAR(30)) COLLATE SQL_Latin1_General_CP1_CI_AI = GDIC.TABELA
                    AND CAST(C.NAME AS VARCHAR(30)) COLLATE SQL_Latin1_General_CP1_CI_AI = GDIC.COLUNA
               LEFT JOIN (SELECT C9.NAME,
                                 '@' CHAVE
                          FROM   SYSTYPES T
                                 JOIN SYSTYPES PRI
                                   ON T.XTYPE = PRI.XTYPE
                                      AND PRI.xtype = PRI.xusertype
                                 JOIN SYSCOLUMNS C9
                                   ON T.USERTYPE = C9.USERTYPE
                                 JOIN SYSCOLUMNS C1
                                   ON C1.ID = C9.ID
                                 JOIN SYSOBJECTS O9
                                   ON O9.ID = C9.ID
                                 JOIN SYSINDEXES I
                                   ON O9.ID = I.ID
                          WHERE  O9.TYPE IN ( 'U' )
                                 AND ( I.STATUS & 0X800 ) = 0X800
                                 AND C9.NAME = INDEX_COL (USER_NAME(O9.UID) + '.' + O9.NAME, I.INDID, C1.COLID)
                                 AND C1.COLID <= I.KEYCNT
                                 AND PERMISSIONS(O9.ID) <> 0
                                 AND O9.NAME = :TABELA) PK
                 ON C.NAME = PK.NAME
        WHERE  O.NAME = :TABELA
          AND  SCHEMA_NAME(O.UID) <> :TVTAUDIT
        ORDER  BY C.COLORDER ";

			return cSql;
		}

		#endregion

		#region IDictionaryDataBase Members
		/// <summary>
		/// When dsTableDic is null, a new DataSet with one "Dictionary" table is created. Otherwise
		/// the caller's DataSet must already hold at least one table, because its first table is
		/// the one filled. The same instance is returned in both cases.
		/// </summary>
		public virtual System.Data.DataSet GetTableDictionary(System.Data.DataSet dsTableDic, string tableNameFilter)
		{
			if (dsTableDic == null)
			{
				dsTableDic = new System.Data.DataSet();
				dsTableDic.Tables.Add("Dictionary");
			}

			// The target is selected by name from Tables[0], so rows go into whatever table the
			// caller put first.
			DBS.QueryFill(
								dsTableDic,
								dsTableDic.Tables[0].TableName,
								this.GetSqlCamposLoadDictionary(),
								tableNameFilter,
								DBS.AuditSchemaName
								);

			return dsTableDic;
		}

		/// <summary>
		/// Returns one row per column with the physical type reduced to TEXT, NUMBER, LOGICAL, DATE
		/// or MEMO, and any type not listed falls back to TEXT. For example, a DECIMAL(10,2) column
		/// yields NUMBER, ColumnLength 10 and ColumnDecimals 2, while any type in the text list
		/// always gets ColumnDecimals 0. Unlike the GetTableDictionary query, the GDIC join here
		/// compares names without a cast or explicit collation.
		/// </summary>
		public virtual System.Data.DataSet GetColumnsDictionary(string tableNameFilter)
		{
			String cSQL =
					@"  SELECT C.NAME          ColumnCode,
                               GDIC.DESCRICAO ColumnDescription,
                               CASE WHEN PRI.NAME IN ('VARCHAR','XML','TEXT','NTEXT','NVARCHAR','NCHAR','CHAR','SQL_VARIANT','VARBINARY','UNIQUEIDENTIFIER') THEN 'TEXT'
					                  WHEN PRI.NAME IN ('INT','MONEY','DECIMAL','SMALLINT','NUMERIC','FLOAT','BIGINT','TINYINT') THEN 'NUMBER'
					                  WHEN PRI.NAME IN ('BIT','BINARY')     THEN 'LOGICAL'
					                  WHEN PRI.NAME IN ('DATE','DATETIME','DATETIME2','DATETIMEOFFSET') THEN 'DATE'
					                  WHEN PRI.NAME IN ('IMAGE','MEMO')     THEN 'MEMO'
					             ELSE 'TEXT' END ColumnType,
                               C.PREC        ColumnLength,
                               CASE WHEN PRI.NAME IN ('VARCHAR','XML','TEXT','NTEXT','NVARCHAR','NCHAR','CHAR','SQL_VARIANT','VARBINARY','UNIQUEIDENTIFIER') THEN 0
					               ELSE C.SCALE END ColumnDecimals
                          FROM SYSOBJECTS O
                          JOIN SYSCOLUMNS C ON O.ID = C.ID
                          JOIN SYSTYPES PRI ON C.XTYPE = PRI.XUSERTYPE
                          JOIN SYSTYPES TUSER ON C.XUSERTYPE = TUSER.XUSERTYPE
                          LEFT JOIN GDIC (NOLOCK) ON O.NAME = GDIC.TABELA
                                                AND C.NAME = GDIC.COLUNA
                          LEFT JOIN (SELECT C9.NAME, '@' CHAVE
                                       FROM SYSTYPES T
                                       JOIN SYSTYPES PRI ON T.XTYPE = PRI.XTYPE
                                                        AND PRI.xtype = PRI.xusertype
                                       JOIN SYSCOLUMNS C9 ON T.USERTYPE = C9.USERTYPE
                                       JOIN SYSCOLUMNS C1 ON C1.ID = C9.ID
                                       JOIN SYSOBJECTS O9 ON O9.ID = C9.ID
                                       JOIN SYSINDEXES I ON O9.ID = I.ID
                                      WHERE O9.TYPE IN ('U')
                                        AND (I.STATUS &0X800) = 0X800
                                        AND C9.NAME = INDEX_COL(USER_NAME(O9.UID) + '.' + O9.NAME,
                                                                I.INDID,
                                                                C1.COLID)
                                        AND C1.COLID <= I.KEYCNT
                                        AND PERMISSIONS(O9.ID) <> 0
                                        AND O9.NAME = :TABELA) PK ON C.NAME = PK.NAME
                         WHERE O.NAME = :TABELA
                           AND SCHEMA_NAME(O.UID) <> :TVTAUDIT
                         ORDER BY C.COLORDER ";

			// Each call builds a fresh DataSet, so earlier results are never reused or merged.
			System.Data.DataSet dataSetResults = new System.Data.DataSet();
			DBS.QueryFill(dataSetResults, "Dictionary", cSQL, tableNameFilter, DBS.AuditSchemaName);
			return dataSetResults;
		}

		/// <summary>
		/// Lists the foreign keys held by the given table (REF.FKEYID side), with the referenced
		/// table TABELAFK, each column pair and its POSICAO from 1 to 16 within the key. The WHERE
		/// clause requires the referencing column's slot number to equal the referenced column's
		/// slot number. For example, a key (A,B) referencing (X,Y) gives rows (A,X,1) and (B,Y,2)
		/// instead of all four pairings. The inner join to GDIC on COLUNA '#' drops keys whose
		/// referenced table has no '#' row, and it supplies that row's DESCRICAO. Rows are sorted
		/// by table, referenced table and position.
		/// </summary>
		public virtual System.Data.DataSet GetTableChilds(string tableNameFilter)
		{
			String cSQL =
                @"SELECT FKs.TABELA, FKS.TABELAFK, FKS.CAMPOS, FKS.CAMPOSFK, FKS.POSICAO, GDIC.DESCRICAO
        FROM GDIC
	        INNER JOIN (
	          SELECT DISTINCT 
		        TABELA.NAME AS TABELA, TABELA_FK.NAME AS TABELAFK, 
		        TABELACOLS.NAME CAMPOS, TABELAFKCOLS.NAME CAMPOSFK,
						        CASE TABELACOLS.COLID 
							        WHEN FKEY1 THEN 1 
							        WHEN FKEY2 THEN 2 
							        WHEN FKEY3 THEN 3 
							        WHEN FKEY4 THEN 4 
							        WHEN FKEY5 THEN 5 
							        WHEN FKEY6 THEN 6 
							        WHEN FKEY7 THEN 7 
							        WHEN FKEY8 THEN 8 
							        WHEN FKEY9 THEN 9 
							        WHEN FKEY10 THEN 10 
							        WHEN FKEY11 THEN 11 
							        WHEN FKEY12 THEN 12 
							        WHEN FKEY13 THEN 13 
							        WHEN FKEY14 THEN 14 
							        WHEN FKEY15 THEN 15 
							        WHEN FKEY16 THEN 16 END AS POSICAO
						 FROM SYSREFERENCES REF 
						        INNER JOIN SYSOBJECTS TABELA ON REF.FKEYID = TABELA.ID 
						        INNER JOIN SYSOBJECTS TABELA_FK ON REF.RKEYID = TABELA_FK.ID 
						        INNER JOIN SYSCOLUMNS TABELACOLS ON TABELACOLS.ID = REF.FKEYID AND 
							        TABELACOLS.COLID IN (FKEY1,FKEY2,FKEY3,FKEY4,FKEY5,FKEY6,FKEY7,FKEY8,FKEY9,FKEY10,FKEY11,FKEY12,FKEY13,FKEY14,FKEY15,FKEY16) 
						        INNER JOIN SYSCOLUMNS TABELAFKCOLS ON TABELAFKCOLS.ID = REF.RKEYID AND 
							        TABELAFKCOLS.COLID IN (RKEY1,RKEY2,RKEY3,RKEY4,RKEY5,RKEY6,RKEY7,RKEY8,RKEY9,RKEY10,RKEY11,RKEY12,RKEY13,RKEY14,RKEY15,RKEY16) 
						 WHERE  
						        CASE TABELACOLS.COLID WHEN FKEY1 THEN 1 WHEN FKEY2 THEN 2 WHEN FKEY3 THEN 3 WHEN FKEY4 THEN 4  WHEN FKEY5 THEN 5 WHEN FKEY6 THEN 6 
							        WHEN FKEY7 THEN 7 WHEN FKEY8 THEN 8 WHEN FKEY9 THEN 9 WHEN FKEY10 THEN 10 WHEN FKEY11 THEN 11 WHEN FKEY12 THEN 12 
							        WHEN FKEY13 THEN 13 WHEN FKEY14 THEN 14 WHEN FKEY15 THEN 15 WHEN FKEY16 THEN 16 END = 
						        CASE TABELAFKCOLS.COLID WHEN RKEY1 THEN 1  WHEN RKEY2 THEN 2 WHEN RKEY3 THEN 3 WHEN RKEY4 THEN 4 WHEN RKEY5 THEN 5 WHEN RKEY6 THEN 6 
							        WHEN RKEY7 THEN 7  WHEN RKEY8 THEN 8 WHEN RKEY9 THEN 9 WHEN RKEY10 THEN 10 WHEN RKEY11 THEN 11 WHEN RKEY12 THEN 12 
							         WHEN RKEY13 THEN 13 WHEN RKEY14 THEN 14 WHEN RKEY15 THEN 15 WHEN RKEY16 THEN 16 END 
						         AND 
						         TABELA.NAME = :TABELA
          ) FKS ON
        GDIC.TABELA = FKS.TABELAFK AND
        GDIC.COLUNA = '#'
        ORDER BY 1, 2, 5";

			System.Data.DataSet dataSetResults = new System.Data.DataSet();
			// Only the table name is passed here, because this query has no :TVTAUDIT placeholder.
			DBS.QueryFill(dataSetResults, "Dictionary", cSQL, tableNameFilter);
			return dataSetResults;

		}

		#endregion
  }
}
