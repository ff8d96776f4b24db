using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;

namespace GARMEREL.Lib.ImpExp
{
    /// <summary>
    /// Um objeto exportado (ou a importar): os dados do objeto, a chave de origem, as dependências e as
    /// informações da exportação que entram no CRC (SOLRITRACrcSecurity.CalcCRCImpExpObjects).
    /// Vai para o arquivo pelo BinaryFormatter.
    /// </summary>
    [Serializable]
    public class SOLRITRAImpExpDataItem
    {
        #region Construtor

        public SOLRITRAImpExpDataItem()
        {
            DependenceItens = new List<SOLRITRAImpExpDataItem>();
            ImportParams = new Dictionary<string, object>();
            LogWarning = new List<string>();
            LogCustomMessages = new List<string>();
        }

        #endregion

        #region Dados do objeto

        /// <summary>
        /// Nome do provedor (servidor IRMSImpExpProvider) que exporta e importa o objeto.
        /// </summary>
        public string Provider { get; set; }

        /// <summary>
        /// Chave do objeto na base de origem (object[]).
        /// </summary>
        public object OriginalKey { get; set; }

        /// <summary>
        /// Chave do objeto depois de importado.
        /// </summary>
        public object[] ImportedKey { get; set; }

        /// <summary>
        /// Dados do objeto.
        /// </summary>
        public DataSet Data { get; set; }

        /// <summary>
        /// Objetos de que este depende, exportados e importados junto.
        /// </summary>
        public List<SOLRITRAImpExpDataItem> DependenceItens { get; set; }

        /// <summary>
        /// Parâmetros que a importação passa ao provedor (ex.: IdPai do item pai).
        /// </summary>
        public Dictionary<string, object> ImportParams { get; set; }

        /// <summary>
        /// Avisos registrados pelo provedor na importação.
        /// </summary>
        public List<string> LogWarning { get; set; }

        /// <summary>
        /// Mensagens do provedor para o log da importação.
        /// </summary>
        public List<string> LogCustomMessages { get; set; }

        /// <summary>
        /// Indica se o objeto é gerencial (gestão de objetos).
        /// </summary>
        public bool? IsObjectManagement { get; set; }

        /// <summary>
        /// Identificador do arquivo gravado no servidor de arquivos.
        /// </summary>
        public Guid FileId { get; set; }

        /// <summary>
        /// Quantidade de arquivos da importação a que o item pertence.
        /// </summary>
        public int FilesCount { get; set; }

        #endregion

        #region Informações da exportação (CRC)

        public string ExportCNPJ { get; set; }

        public DateTime ExportDateTime { get; set; }

        public string ExportNSerie { get; set; }

        public string ExportProductVersion { get; set; }

        public string ExportUserName { get; set; }

        /// <summary>
        /// "1" quando o CRC é calculado sobre os campos do item; senão vale o <see cref="Crc"/> gravado.
        /// </summary>
        public string NewCRC { get; set; }

        /// <summary>
        /// CRC do item.
        /// </summary>
        public short Crc { get; set; }

        #endregion

        #region Dados do VALRELIN SHARE

        public string nomeItem { get; set; }
        public string criador { get; set; }
        public string responsavel { get; set; }
        public string email { get; set; }
        public string produto { get; set; }
        public string segmento { get; set; }
        public string versaoObj { get; set; }
        public string nomeArquivo { get; set; }
        public byte[] imgEmByte { get; set; }
        public string descricao { get; set; }
        public string palavraChave { get; set; }
        public string tipo { get; set; }
        public byte[] preview { get; set; }
        public string url { get; set; }
        public string idioma { get; set; }
        public DateTime validadeInicial { get; set; }
        public DateTime validadeFinal { get; set; }
        public bool ativo { get; set; }
        public string requisito { get; set; }
        public string tipoBanco { get; set; }
        public string guid { get; set; }

        #endregion

        #region Métodos

        /// <summary>
        /// Texto estável dos dados do item, base do CRC: tabelas, colunas e valores em ordem, com cultura
        /// invariante.
        /// </summary>
        /// <param name="includeDependences">Inclui os dados das dependências.</param>
        /// <param name="utcColumnDate">Escreve as datas das colunas em UTC.</param>
        public string GetSerializedData(bool includeDependences, bool utcColumnDate)
        {
            var sb = new StringBuilder();
            AppendData(sb, includeDependences, utcColumnDate);
            return sb.ToString();
        }

        private void AppendData(StringBuilder sb, bool includeDependences, bool utcColumnDate)
        {
            if (Data != null)
            {
                foreach (DataTable table in Data.Tables)
                {
                    sb.Append(table.TableName).Append('|');
                    foreach (DataColumn column in table.Columns)
                        sb.Append(column.ColumnName).Append(';');
                    sb.Append('|');
                    foreach (DataRow row in table.Rows)
                    {
                        if (row.RowState == DataRowState.Deleted)
                            continue;
                        foreach (DataColumn column in table.Columns)
                            sb.Append(FormatValue(row[column], utcColumnDate)).Append(';');
                        sb.Append('|');
                    }
                }
            }

            if (includeDependences && DependenceItens != null)
                foreach (SOLRITRAImpExpDataItem dep in DependenceItens)
                    dep.AppendData(sb, true, utcColumnDate);
        }

        private static string FormatValue(object value, bool utcColumnDate)
        {
            if (value == null || value == DBNull.Value)
                return string.Empty;
            if (value is DateTime)
            {
                DateTime date = (DateTime)value;
                if (utcColumnDate)
                    date = date.ToUniversalTime();
                return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            if (value is byte[])
                return Convert.ToBase64String((byte[])value);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
