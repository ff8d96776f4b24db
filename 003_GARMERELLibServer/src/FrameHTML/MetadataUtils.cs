using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;

namespace GARMEREL.Lib.Server.FrameHTML
{
    /// <summary>
    /// Utilidades para uso em composições do FrameHtml
    /// </summary>
    public static class MetadataUtils
    {
        /// <summary>
        /// Método importante para evitar que um tipo customizado como fosse de retorno.
        /// Tipos customizados acabam gerando problemas na deserialização do proxy.
        /// </summary>
        /// <param name="type">Tipo do objeto</param>
        public static bool IsGenericDataSet(Type type)
        {
            return type == typeof(DataSet);
        }

        /// <summary>
        /// Identifica se o DataServer em questão faz parte dos DataServers
        /// de metadados.
        /// </summary>
        /// <param name="dataServerName">Nome do DataServer</param>
        public static bool IsMetadata(string dataServerName)
        {
            Regex rg = new Regex(@"[Rr][Mm][Ss]([Pp][Rr][Jj]\d+)[Ss][Ee][Rr][Vv][Ee][Rr]");
            return rg.IsMatch(dataServerName);
        }

        /// <summary>
        /// Identifica se o indicado DataSet é um DataSet válido de metadados
        /// Isto é, se o DataServer em questão é um Data Server de metadados
        /// e se o DataSet contem dados das tabelas de metadados
        /// </summary>
        public static bool IsMetadataDataSet(DataSet ds, string dataServerName)
        {
            return IsGenericDataSet(ds.GetType()) && IsMetadata(dataServerName) && HasDataSetMetadataTables(ds);
        }

        /// <summary>
        /// Identifica se o indicado DataSet possui dados das tabelas de metadados
        /// </summary>
        public static bool HasDataSetMetadataTables(DataSet ds)
        {
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
            {
                foreach (DataTable table in ds.Tables)
                {
                    if (table.TableName.StartsWith("ZMD", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Prepara o DataSet que será jogado no DataSet do lado do cliente.
        /// Esse método é necessário, pois existem casos em que a PK da tabela
        /// não está definida no DataSet do lado do servidor. Como o DataSet
        /// ao ser serializado para o client, não inclui as propriedades exotericas
        /// da tabela, caso honvesse a definição da PK (que está em uma propriedade excotérica)
        /// existem casos em que a PK acaba não sendo definida no DataSet do lado do cliente.
        /// Como atualmente o Merge foi estabelecida em cima da PKs, quando a PK não é
        /// encontrada e ambos os DataSet ao menos possuem uma linha e as linhas possuem
        /// campos com valores diferentes, ocorrerá uma exceção no Merge.
        /// </summary>
        /// <param name="target">DataSet alvo (com os dados atuais e que receberá os dados do lado do server)</param>
        /// <param name="source">DataSet fonte (com os dados vindos do lado do server)</param>
        public static void PrepareMetadataSourceDataSet(DataSet target, DataSet source)
        {
            foreach (DataTable targetTable in target.Tables)
            {
                if (!source.Tables.Contains(targetTable.TableName))
                    continue;
                PrepareMetadataDourceDataTable(targetTable, source.Tables[targetTable.TableName]);
            }
        }

        /// <summary>
        /// Ajusta a PK do DataTable de origem de acordo com a PK da tabela do DataSet do target
        /// somente caso não haja PK na tabela de origem.
        /// Essa operação foi necessária para que o Merge dos DataSets funcionasse, pois
        /// quando o DataSet eh serializado, somente as propriedades sérializáveis sao enviados.
        /// As propriedades exotericas não sao serializaveis e por esse motivo a PK de metadados
        /// não vem no DataSet do Client. A abordagem válida aqui é somente setar na PK do DataTable
        /// da origem as mesmas colunas que a PK da tabela de destino. Essa abordagem assume que a 
        /// tabela de metadados jamais tera PK composta.
        /// </summary>
        private static void PrepareMetadataDourceDataTable(DataTable target, DataTable source)
        {
            //Se target não possui PK ou source já possui PK, siga adiante.
            if (target.PrimaryKey == null || target.PrimaryKey.Length == 0
                || (source.PrimaryKey != null && source.PrimaryKey.Length > 0))
                return;

            //Obtem os nomes das colunas que compoem a PK
            string[] columnNames = target.PrimaryKey.Select(p => p.ColumnName).ToArray();
            List<DataColumn> dataColumns = new List<DataColumn>();

            //Obtem as colunas do source que possui os mesmos nomes
            //que as colunas que compoem a PK do target
            foreach (DataColumn column in source.Columns)
            {
                if (columnNames.ToList().Any(p => p == column.ColumnName))
                    dataColumns.Add(column);
            }

            //Define a PK do source com as colunas encontradas no source
            //que correspondem as mesmas da PK no target como source.
            if (dataColumns.Count > 0)
                source.PrimaryKey = dataColumns.ToArray();
        }

        /// <summary>
        /// Esse método deve ser chamado do método GetWcfInvokeResult ao processar o
        /// retorno do DataSet do método do proxy gerado por ClassBuilder.cs.
        /// Esse método realiza a cópia das novas linhas do DataSet do lado do params no DataSet atual (do proxy)
        /// para que o Visual Studio realize a sincronização com o localstorage, se necessário,
        /// com base no DataSet do proxy, pois o appInternal realiza uma clonagem dos DataSet e DataTable passado por parametros.
        /// </summary>
        public static DataSet MergeDataSetFromSchemedDataSet(this DataSet target, DataSet source, string dataServerName)
        {
            DataSet result = null;
            //Caso seja uma tabela de metadados, o proxy deve clonar o DataSet e aplicar o merge fazendo a cópia das linhas
            if (IsMetadataDataSet(target, dataServerName))
            {
                result = target.Clone();
                foreach (DataTable table in target.Tables)
                {
                    if (table.Rows.Count > 0) return null;
                }
                PrepareMetadataSourceDataSet(target, source);
                result.Merge(source, true, MissingSchemaAction.Ignore);
            }
            else
                result = source;
            return result;
        }
    }



}
