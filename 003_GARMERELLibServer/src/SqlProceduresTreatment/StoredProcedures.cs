using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server.SqlProceduresTreatment
{
    /// <summary>
    /// Stored procedure associada a uma consulta SQL (GCONSSQLSTOREDPROCS), executada antes ou depois da consulta.
    /// </summary>
    public class StoredProcedures
    {
        #region Propriedades

        public int CodColigada { get; private set; }

        public string CodSistema { get; private set; }

        public string CodSentenca { get; private set; }

        /// <summary>
        /// Nome da stored procedure.
        /// </summary>
        public string Nome { get; private set; }

        /// <summary>
        /// Momento da execução: antes ou depois da consulta.
        /// </summary>
        public StoredProceduresType Tipo { get; private set; }

        /// <summary>
        /// Ordem de execução entre as procedures do mesmo tipo.
        /// </summary>
        public int Ordem { get; private set; }

        #endregion

        #region Leitura

        /// <summary>
        /// Stored procedures da consulta SQL, na ordem de execução.
        /// </summary>
        public static IList<StoredProcedures> GetStoredProcedures(IDbServices dbs, int codColigada, string codSistema, string codSentenca)
        {
            var result = new List<StoredProcedures>();

            using (DataTable table = dbs.QuerySelect("GCONSSQLSTOREDPROCS",
                @"SELECT CODCOLIGADA, APLICACAO, CODSENTENCA, NOME, TIPO, ORDEM
                    FROM GCONSSQLSTOREDPROCS
                   WHERE CODCOLIGADA = :CODCOLIGADA AND APLICACAO = :APLICACAO AND CODSENTENCA = :CODSENTENCA
                   ORDER BY ORDEM", codColigada, codSistema, codSentenca))
            {
                foreach (DataRow row in table.Rows)
                {
                    result.Add(new StoredProcedures
                    {
                        CodColigada = SOLRITRAConvert.ToInt32(row["CODCOLIGADA"]),
                        CodSistema = SOLRITRAConvert.ToString(row["APLICACAO"]),
                        CodSentenca = SOLRITRAConvert.ToString(row["CODSENTENCA"]),
                        Nome = SOLRITRAConvert.ToString(row["NOME"]).Trim(),
                        Tipo = (StoredProceduresType)SOLRITRAConvert.ToInt32(row["TIPO"]),
                        Ordem = SOLRITRAConvert.ToInt32(row["ORDEM"])
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Parâmetros da procedure, lidos do catálogo do banco. Sem driver para o banco, a procedure não tem parâmetros.
        /// </summary>
        public ParameterItem[] GetParameters(IDbServices dbs)
        {
            if (dbs.IsSqlServer)
                return new StoredProcedureParametersDriverSqlServer().GetParametersFromProcedure(dbs, Nome).ToArray();

            return new ParameterItem[0];
        }

        #endregion

        #region Execução

        /// <summary>
        /// Executa a procedure com os parâmetros informados, convertendo cada valor para o tipo do parâmetro.
        /// </summary>
        public void Execute(IDbServices dbs, ParameterItem[] parameters)
        {
            using (DbCommand command = dbs.CreateCommand(Nome, null))
            {
                command.CommandText = Nome;
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Clear();

                foreach (ParameterItem parameter in parameters ?? new ParameterItem[0])
                {
                    DbParameter dbParameter = dbs.CreateParameter();
                    dbParameter.ParameterName = parameter.Name;
                    dbParameter.Value = ToParameterType(parameter.Value, parameter.Type);
                    command.Parameters.Add(dbParameter);
                }

                dbs.QueryExec(command);
            }
        }

        private static object ToParameterType(object value, Type type)
        {
            if (value == null || value == DBNull.Value)
                return DBNull.Value;

            if (type == null || type == typeof(object) || type.IsInstanceOfType(value) || !(value is IConvertible) || !typeof(IConvertible).IsAssignableFrom(type))
                return value;

            if (value is string text && string.IsNullOrWhiteSpace(text) && type != typeof(string))
                return DBNull.Value;

            return Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
        }

        #endregion

        public override string ToString()
        {
            return Nome;
        }
    }
}
