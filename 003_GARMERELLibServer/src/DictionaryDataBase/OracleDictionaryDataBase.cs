/*
 * Describes one table from the Oracle data dictionary views, joined with the GDIC table, and
 * returns the results as DataSets. GetTableDictionary first gives the target table its column
 * layout with a query that returns no rows, then fills it with the real query, so the schema step
 * must come before the fill. Each query names the table as :TABELA, and tableNameFilter is passed
 * with the SQL to DBS.QueryFill for it. The other two methods build a fresh DataSet with one
 * table, "Dictionary".
 */
using System.Data;

namespace GARMEREL.Lib.Server.DictionaryDataBase
{
    public class OracleDictionaryDataBase: SOLRITRAObject, IDictionaryDataBase
    {
        /// <summary>
        /// Builds the column query: one row per column of :TABELA, ordered by column position.
        /// CHAVE is '@' when the column is in the primary-key constraint (type 'P') and null
        /// otherwise, because of the left join. DESCRICAO and APLICACOES come from GDIC when a row
        /// for that table and column exists. TIPOFISICO and TIPODEFINIDO both carry the raw
        /// DATA_TYPE.
        /// </summary>
        string GetSqlCamposLoadDictionary()
        {
            string SQLComp = @"
        SELECT PK.CHAVE,
               C.COLUMN_ID      ID,
               C.COLUMN_NAME    NOME,
               GDIC.DESCRICAO   DESCRICAO,
               C.DATA_TYPE      TIPOFISICO,
               C.NULLABLE       ISNULLABLE,
               C.DATA_LENGTH    TAMANHO,
               C.DATA_PRECISION PRECISAO,
               DATA_SCALE       ESCALA,
               C.DATA_TYPE      TIPODEFINIDO,
               GDIC.APLICACOES
        FROM   USER_TAB_COLUMNS C
               LEFT JOIN (SELECT C.COLUMN_NAME,
                                 '@' CHAVE
                          FROM   USER_CONSTRAINTS UC
                                 JOIN USER_CONS_COLUMNS UCC
                                   ON UC.CONSTRAINT_NAME = UCC.CONSTRAINT_NAME
                                 JOIN USER_TAB_COLUMNS C
                                   ON UCC.TABLE_NAME = C.TABLE_NAME
                                      AND UCC.COLUMN_NAME = C.COLUMN_NAME
                          WHERE  UC.TABLE_NAME = :TABELA
                                 AND UC.CONSTRAINT_TYPE = 'P') PK
                 ON C.COLUMN_NAME = PK.COLUMN_NAME
               LEFT JOIN GDIC (NOLOCK)
                 ON C.TABLE_NAME = GDIC.TABELA
                    AND C.COLUMN_NAME = GDIC.COLUNA
        WHERE  C.TABLE_NAME = :TABELA
        ORDER  BY C.COLUMN_ID ";

            return SQLComp;
        }

        /// <summary>
        /// Shapes dsTableDic.Tables[0] from a query whose WHERE 1 = 2 returns no rows. Its select
        /// list has the same aliases, in the same order, as GetSqlCamposLoadDictionary, so the
        /// later fill matches these columns. Tables[0] must already exist.
        /// </summary>
        void SetarSchemaLoadDictionary(DataSet dsTableDic)
        {
            string SQLComp = @"
        SELECT C.COLUMN_NAME    CHAVE,
               C.COLUMN_ID      ID,
               C.COLUMN_NAME    NOME,
               GDIC.DESCRICAO,
               C.DATA_TYPE      TIPOFISICO,
               C.NULLABLE       ISNULLABLE,
               C.DATA_LENGTH    TAMANHO,
               C.DATA_PRECISION PRECISAO,
               DATA_SCALE       ESCALA,
               C.DATA_TYPE      TIPODEFINIDO,
               GDIC.APLICACOES
        FROM   USER_TAB_COLUMNS C,
               GDIC
        WHERE  1 = 2 ";
            //SET SCHEMA
            DBS.SetSchemaSql(dsTableDic.Tables[0], SQLComp);
        }

        /// <summary>
        /// Explicit interface member, so it is reached only through IDictionaryDataBase. A null
        /// argument gets a new DataSet with one table, "Dictionary". Otherwise the caller's first
        /// table is reshaped and filled, whatever its name, and that same instance is returned.
        /// </summary>
        DataSet IDictionaryDataBase.GetTableDictionary(DataSet dsTableDic, string tableNameFilter)
        {
            if (dsTableDic == null)
            {
                dsTableDic = new DataSet();
                dsTableDic.Tables.Add("Dictionary");
            }

            // Runs before QueryFill so that Tables[0] already has the dictionary column layout
            // when rows arrive.
            SetarSchemaLoadDictionary(dsTableDic);

            DBS.QueryFill(dsTableDic, dsTableDic.Tables[0].TableName,
                GetSqlCamposLoadDictionary(), tableNameFilter);

            return dsTableDic;
        }

        /// <summary>
        /// Maps each column's Oracle type to a coarse kind. For example, VARCHAR2 gives TEXT,
        /// NUMBER gives NUMBER, TIMESTAMP gives DATE and BLOB gives MEMO. Any type not listed, such
        /// as RAW, falls to TEXT. ColumnDecimals is 0 for character types and DATA_SCALE for
        /// everything else. Rows follow column position.
        /// </summary>
        public DataSet GetColumnsDictionary(string tableNameFilter)
        {
            string SQLComp = @" SELECT C.COLUMN_NAME    ColumnCode,
                             GDIC.DESCRICAO   ColumnDescription,
                             CASE WHEN C.DATA_TYPE IN ('CHAR','VARCHAR','VARCHAR2', 'NVARCHAR','NCHAR') THEN 'TEXT'
									                WHEN C.DATA_TYPE IN ('INT','MONEY','DECIMAL','SMALLINT','NUMERIC','FLOAT','BINARY_FLOAT','BINARY_DOUBLE','NUMBER') THEN 'NUMBER'
									                WHEN C.DATA_TYPE IN ('BIT')     THEN 'LOGICAL'
									                WHEN C.DATA_TYPE IN ('DATE','DATETIME','TIMESTAMP') THEN 'DATE'
									                WHEN C.DATA_TYPE IN ('CLOB','LONG','LONG RAW','BLOB','NCLOB')     THEN 'MEMO'
									           ELSE 'TEXT' END  ColumnType,
                             C.DATA_LENGTH    ColumnLength,
                             CASE WHEN C.DATA_TYPE IN ('CHAR','VARCHAR','VARCHAR2', 'NVARCHAR','NCHAR') THEN 0
                             ELSE C.DATA_SCALE END ColumnDecimals
                        FROM USER_TAB_COLUMNS C
                        LEFT JOIN (SELECT C.COLUMN_NAME, '@' CHAVE
                                     FROM USER_CONSTRAINTS UC
                                     JOIN USER_CONS_COLUMNS UCC ON UC.CONSTRAINT_NAME =
                                                                   UCC.CONSTRAINT_NAME
                                     JOIN USER_TAB_COLUMNS C ON UCC.TABLE_NAME = C.TABLE_NAME
                                                            AND UCC.COLUMN_NAME = C.COLUMN_NAME
                                    WHERE UC.TABLE_NAME = :TABELA
                                      AND UC.CONSTRAINT_TYPE = 'P') PK ON C.COLUMN_NAME =
                                                                          PK.COLUMN_NAME
                        LEFT JOIN GDIC ON C.TABLE_NAME = GDIC.TABELA
                                      AND C.COLUMN_NAME = GDIC.COLUNA
                       WHERE C.TABLE_NAME = :TABELA
                       ORDER BY C.COLUMN_ID ";


            DataSet dsDictionary = new DataSet();

            DBS.QueryFill(dsDictionary, "Dictionary",
                SQLComp, tableNameFilter);

            return dsDictionary;
        }

        /// <summary>
        /// Lists the foreign keys (constraint type 'R') declared on :TABELA. Each local column
        /// (CAMPOS) is paired with a referenced column (CAMPOSFK) by matching R_CONSTRAINT_NAME to
        /// an index name and the two column positions. The join with GDIC keeps only referenced
        /// tables that have a '#' row, and returns that row's DESCRICAO. UPPER is applied only to
        /// the stored name, so the argument must be upper case to match.
        /// </summary>
        public DataSet GetTableChilds(string tableNameFilter)
        {
            string SQLComp = @"SELECT FKS.TABELA, FKS.TABELAFK, FKS.CAMPOS, FKS.CAMPOSFK, FKS.POSICAO, GDIC.DESCRICAO
        FROM GDIC, 
           (SELECT USER_CONS_COLUMNS.TABLE_NAME TABELA, USER_IND_COLUMNS.TABLE_NAME TABELAFK,
                  USER_CONS_COLUMNS.COLUMN_NAME CAMPOS, USER_IND_COLUMNS.COLUMN_NAME CAMPOSFK, 
                  USER_IND_COLUMNS.COLUMN_POSITION POSICAO
           FROM USER_CONSTRAINTS
            INNER JOIN USER_CONS_COLUMNS ON 
              USER_CONSTRAINTS.CONSTRAINT_NAME = USER_CONS_COLUMNS.CONSTRAINT_NAME
            INNER JOIN USER_IND_COLUMNS ON 
              USER_CONSTRAINTS.R_CONSTRAINT_NAME = USER_IND_COLUMNS.INDEX_NAME AND 
              USER_CONS_COLUMNS.POSITION = USER_IND_COLUMNS.COLUMN_POSITION 
           WHERE USER_CONSTRAINTS.CONSTRAINT_TYPE = 'R'
             AND UPPER(USER_CONSTRAINTS.TABLE_NAME) = :TABELA) FKS
        WHERE 
          GDIC.TABELA = FKS.TABELAFK AND
          GDIC.COLUNA = '#'
        ORDER BY 1, 2, 5";

            DataSet dsDictionary = new DataSet();

            DBS.QueryFill(dsDictionary, "Dictionary",
              SQLComp, tableNameFilter);

            return dsDictionary;
        }
    }
}
