using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

using GARMEREL.Lib;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Base dos data servers: implementa o <see cref="IRMSDataServer"/> (leitura de visão, registro, lookup e gravação)
    /// em volta dos métodos Do* que cada servidor sobrescreve.
    /// </summary>
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRADataServer : SOLRITRAServer, IRMSDataServer
    {
        #region Constantes

        /// <summary>
        /// Filtro que não retorna registros: usado para obter somente a estrutura (schema) das tabelas.
        /// </summary>
        public const string SCHEMA_FILTER = "1=0";

        #endregion

        #region Propriedades

        /// <summary>
        /// Contexto corrente
        /// </summary>
        [DataMember]
        public SOLRITRAContext Context { get; set; }

        /// <summary>
        /// Indica que a segurança do ambiente externo deve ser aplicada (definido por <see cref="ApplyExternalEnvironmentSecurity"/>).
        /// </summary>
        protected bool ExternalEnvironmentSecurity { get; private set; }

        /// <summary>
        /// Indica que a operação corrente foi chamada pelos métodos *SkippingSecurity.
        /// </summary>
        protected bool SkippingSecurity { get; private set; }

        #endregion

        #region Inicialização

        /// <summary>
        /// Inicializa o servidor com o contexto da chamada externa.
        /// </summary>
        /// <param name="context">Contexto da chamada; quando nulo mantém o contexto atual.</param>
        public void InitServer(SOLRITRAContext context)
        {
            if (context != null)
                Context = context;

            InitServer();
        }

        #endregion

        #region IRMSDataServer Members

        public void ApplyExternalEnvironmentSecurity(bool value)
        {
            ExternalEnvironmentSecurity = value;
        }

        public void GetDataSet(out DataSet ds)
        {
            InitServer();
            ds = NewDataSet();
        }

        public DataSet ReadSchema(SOLRITRAContext context, object ownerData)
        {
            return ReadView(context, new object[] { SCHEMA_FILTER }, ownerData);
        }

        public DataSet ReadView(SOLRITRAContext context, object[] filter, object ownerData)
        {
            return ReadView(context, filter, 0, 0, ownerData);
        }

        public DataSet ReadView(SOLRITRAContext context, object[] filter, int startRecord, int maxRecords, object ownerData)
        {
            return ReadView(new ReadViewEventArgs()
            {
                Context = context,
                Filter = filter,
                StartRecord = startRecord,
                MaxRecords = maxRecords,
                OwnerData = ownerData
            });
        }

        public DataSet ReadView(ReadViewEventArgs args)
        {
            InitServer(args.Context);

            DataSet dataSet = NewDataSet();
            DoReadView(dataSet, args.Filter, args.StartRecord, args.MaxRecords, args.OwnerData);
            return dataSet;
        }

        public DataSet ReadRecord(SOLRITRAContext context, object[] pk, object ownerData)
        {
            return ReadRecord(new ReadRecordEventArgs() { Context = context, PrimaryKey = pk, OwnerData = ownerData });
        }

        public DataSet ReadRecord(ReadRecordEventArgs args)
        {
            InitServer(args.Context);

            DataSet dataSet = NewDataSet();
            DoReadRecord(dataSet, args.PrimaryKey, args.OwnerData);
            return dataSet;
        }

        public DataSet ReadRecordSkippingSecurity(SOLRITRAContext context, object[] pk, object ownerData)
        {
            SkippingSecurity = true;
            try
            {
                return ReadRecord(context, pk, ownerData);
            }
            finally
            {
                SkippingSecurity = false;
            }
        }

        /// <summary>
        /// Valida e grava as alterações do <paramref name="dataSet"/> numa transação. Em caso de sucesso as alterações
        /// são aceitas (<see cref="DataSet.AcceptChanges"/>).
        /// </summary>
        /// <returns>Número de linhas afetadas.</returns>
        public int SaveRecord(SOLRITRAContext context, ref DataSet dataSet, object ownerData)
        {
            InitServer(context);

            if (dataSet == null || !dataSet.HasChanges())
                return 0;

            ValidateChanges(dataSet);

            int rowsAffected;
            bool ownTransaction = !DBS.InTransaction;
            if (ownTransaction)
                DBS.BeginTransaction();
            try
            {
                DoSaveRecord(dataSet, out rowsAffected, ownerData);

                if (ownTransaction)
                    DBS.Commit();
            }
            catch
            {
                if (ownTransaction)
                    DBS.Rollback();
                throw;
            }

            dataSet.AcceptChanges();
            return rowsAffected;
        }

        public int SaveRecordSkippingSecurity(SOLRITRAContext context, ref DataSet dataSet, object ownerData)
        {
            SkippingSecurity = true;
            try
            {
                return SaveRecord(context, ref dataSet, ownerData);
            }
            finally
            {
                SkippingSecurity = false;
            }
        }

        public DataSet ReadLookupView(SOLRITRAContext context, object[] filter, object ownerData)
        {
            InitServer(context);

            DataSet dataSet = NewDataSet();
            DoReadLookupView(dataSet, filter, ownerData);
            return dataSet;
        }

        /// <summary>
        /// Lê o registro de lookup que atende ao filtro e retorna os valores dos campos pedidos.
        /// </summary>
        /// <returns>Valores de <see cref="ReadLookupValuesEventArgs.ResultFields"/> (ou de todas as colunas) do primeiro
        /// registro da primeira tabela; nulo quando nenhum registro foi encontrado.</returns>
        public object[] ReadLookupValues(ReadLookupValuesEventArgs args)
        {
            InitServer(args.Context);

            // DataSet sem tipo: a primeira tabela é a que o DoReadLookupValues preencheu (a do Parts leva o nome dos campos)
            DataSet dataSet = new DataSet();
            string resultFields = args.ResultFields == null ? null : string.Join(",", args.ResultFields);
            DoReadLookupValues(dataSet, resultFields, args.Filter, args.OwnerData, args.IsValidating);

            return GetLookupValues(dataSet, args.ResultFields);
        }

        public Hashtable GetLookupOptions(SOLRITRAContext context, object ownerData)
        {
            InitServer(context);

            Hashtable options = new Hashtable();
            DoGetLookupOptions(options, ownerData);
            return options;
        }

        public int GetTotalRecords(SOLRITRAContext context, object[] filter, object ownerData)
        {
            InitServer(context);

            return DoGetTotalRecords(filter, ownerData);
        }

        #endregion

        #region Métodos a sobrescrever

        /// <summary>
        /// Cria o <see cref="DataSet"/> (vazio) usado pelas operações de leitura e gravação.
        /// </summary>
        protected virtual void DoGetDataSet(out DataSet dataSet)
        {
            dataSet = new DataSet();
        }

        /// <summary>
        /// Lê a visão com paginação; por padrão lê a visão toda (<see cref="DoReadView(DataSet, object[], object)"/>).
        /// </summary>
        protected virtual void DoReadView(DataSet dataSet, object[] filter, int startRecord, int maxRecords, object ownerData)
        {
            DoReadView(dataSet, filter, ownerData);
        }

        /// <summary>
        /// Lê a visão do servidor para o filtro informado.
        /// </summary>
        protected virtual void DoReadView(DataSet dataSet, object[] filter, object ownerData)
        {
            throw new NotSupportedException(string.Format("O servidor {0} não implementa a leitura da visão (DoReadView).", GetType().Name));
        }

        /// <summary>
        /// Lê o registro identificado pela chave primária.
        /// </summary>
        protected virtual void DoReadRecord(DataSet dataSet, object[] primaryKey, object ownerData)
        {
            throw new NotSupportedException(string.Format("O servidor {0} não implementa a leitura do registro (DoReadRecord).", GetType().Name));
        }

        /// <summary>
        /// Grava as alterações; por padrão grava cada tabela do <paramref name="dataSet"/> pelo DBS, na ordem das tabelas.
        /// </summary>
        protected virtual void DoSaveRecord(DataSet dataSet, out int rowsAffected, object ownerData)
        {
            rowsAffected = 0;
            foreach (DataTable table in dataSet.Tables)
                rowsAffected += DBS.QueryUpdate(dataSet, table.TableName);
        }

        /// <summary>
        /// Lê a visão de lookup; por padrão é a visão do servidor.
        /// </summary>
        protected virtual void DoReadLookupView(DataSet dataSet, object[] filter, object ownerData)
        {
            DoReadView(dataSet, filter, ownerData);
        }

        /// <summary>
        /// Lê o registro de lookup; por padrão ignora <paramref name="isValidating"/>.
        /// </summary>
        protected virtual void DoReadLookupValues(DataSet dataSet, string resultFields, object[] filter, object ownerData, bool isValidating)
        {
            DoReadLookupValues(dataSet, resultFields, filter, ownerData);
        }

        /// <summary>
        /// Lê o registro de lookup; por padrão lê a visão de lookup com o filtro.
        /// </summary>
        /// <param name="resultFields">Campos pedidos, separados por vírgula (SELECT {campos}).</param>
        protected virtual void DoReadLookupValues(DataSet dataSet, string resultFields, object[] filter, object ownerData)
        {
            DoReadLookupView(dataSet, filter, ownerData);
        }

        /// <summary>
        /// Preenche as opções de lookup do servidor.
        /// </summary>
        protected virtual void DoGetLookupOptions(Hashtable options, object ownerData)
        {
        }

        /// <summary>
        /// Conta os registros da visão; por padrão lê a visão e conta as linhas da primeira tabela.
        /// </summary>
        protected virtual int DoGetTotalRecords(object[] filter, object ownerData)
        {
            using (DataSet dataSet = NewDataSet())
            {
                DoReadView(dataSet, filter, ownerData);
                return dataSet.Tables.Count == 0 ? 0 : dataSet.Tables[0].Rows.Count;
            }
        }

        /// <summary>
        /// Valida uma linha incluída.
        /// </summary>
        protected virtual void ValidateRow(DataRow row)
        {
        }

        /// <summary>
        /// Valida uma linha alterada.
        /// </summary>
        protected virtual void ValidateRowUpdated(DataRow row)
        {
        }

        /// <summary>
        /// Valida uma linha excluída.
        /// </summary>
        protected virtual void ValidateRowDeleted(DataRow row)
        {
        }

        /// <summary>
        /// Chamado para cada linha incluída ou alterada, depois das validações e antes da gravação.
        /// </summary>
        protected virtual void SavingRow(DataRow row)
        {
        }

        #endregion

        #region Métodos auxiliares

        private DataSet NewDataSet()
        {
            DataSet dataSet;
            DoGetDataSet(out dataSet);
            return dataSet ?? new DataSet();
        }

        /// <summary>
        /// Valida as linhas alteradas (<see cref="ValidateRow"/>, <see cref="ValidateRowUpdated"/>, <see cref="ValidateRowDeleted"/>)
        /// e depois chama <see cref="SavingRow"/> para as incluídas e alteradas.
        /// </summary>
        private void ValidateChanges(DataSet dataSet)
        {
            List<DataRow> savingRows = new List<DataRow>();

            foreach (DataTable table in dataSet.Tables)
            {
                foreach (DataRow row in table.Rows)
                {
                    switch (row.RowState)
                    {
                        case DataRowState.Added:
                            ValidateRow(row);
                            savingRows.Add(row);
                            break;
                        case DataRowState.Modified:
                            ValidateRowUpdated(row);
                            savingRows.Add(row);
                            break;
                        case DataRowState.Deleted:
                            ValidateRowDeleted(row);
                            break;
                    }
                }
            }

            foreach (DataRow row in savingRows)
                SavingRow(row);
        }

        /// <summary>
        /// Valores do primeiro registro da primeira tabela: os campos de <paramref name="resultFields"/>, na ordem pedida,
        /// ou todas as colunas quando não há campos pedidos. Um campo que não existe na tabela vem nulo.
        /// </summary>
        /// <returns>Valores (DBNull vira null) ou null quando não há registro.</returns>
        protected internal static object[] GetLookupValues(DataSet dataSet, string[] resultFields)
        {
            if (dataSet == null || dataSet.Tables.Count == 0 || dataSet.Tables[0].Rows.Count == 0)
                return null;

            DataTable table = dataSet.Tables[0];
            DataRow row = table.Rows[0];

            if (resultFields == null || resultFields.Length == 0)
            {
                object[] all = new object[table.Columns.Count];
                for (int i = 0; i < all.Length; i++)
                    all[i] = row.IsNull(i) ? null : row[i];
                return all;
            }

            object[] values = new object[resultFields.Length];
            for (int i = 0; i < resultFields.Length; i++)
            {
                string field = resultFields[i] == null ? null : resultFields[i].Trim();
                if (!string.IsNullOrEmpty(field) && table.Columns.Contains(field) && !row.IsNull(field))
                    values[i] = row[field];
            }
            return values;
        }

        #endregion
    }
}
