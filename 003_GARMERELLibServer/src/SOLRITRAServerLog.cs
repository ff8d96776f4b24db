using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.TargetLog;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Grava as mensagens no Log de Processos
    /// </summary>
    [Serializable]
    [DataContract(Namespace="http://www.valrelin.com/", IsReference=true)]
    public class SOLRITRAServerLog : IRMSServerLog, IFactoryItem
    {
        #region Campos Privados
        [DataMember(Order = 2)]
        readonly IDbServices DBS;
        [DataMember(Order = 1)]
        readonly SOLRITRAParamsProc Parameters;
        [DataMember(Order = 2)]
        readonly Hashtable LogList;
        string _processId;
        string _executionId;
        #endregion

        #region EM CONSTRUÇÃO - Calibração dos Construtores
        
        /// <summary>
        /// Verifica se o log especificado encontra-se aberto
        /// </summary>
        /// <param name="logName">Nome do log</param>
        /// <returns></returns>
        public bool LogIsOpen(string logName)
        {
            return LogList.Contains(logName);
        }

        public static IRMSServerLog CreateSOLRITRAServerLog(IDbServices dbs, SOLRITRAParamsProc parameters)
        {
            IRMSServerLog result;
            if(!SOLRITRABrokerContainer.IsInterceptionEnabled)
            {
                IRMSServerLog lObj = new SOLRITRAServerLog(dbs, parameters);
                result = lObj;
            }
            else
            {
                result = SOLRITRABrokerContainer.CreateObject<IRMSServerLog>("SOLRITRAServerLog");
            }
            return result;
        }

        public static IRMSServerLog CreateSOLRITRAServerLog(string processId, string executionId)
        {
            IRMSServerLog result;
            if(!SOLRITRABrokerContainer.IsInterceptionEnabled)
            {
                IRMSServerLog lObj = new SOLRITRAServerLog(processId, executionId);
                result = lObj;
            }
            else
            {
                result = SOLRITRABrokerContainer.CreateObject<IRMSServerLog>("SOLRITRAServerLog");
            }
            return result;
        }

        /// <summary>
        /// Prepara o acesso aos arquivos de LOG
        /// </summary>
        /// <param name="dbs"></param>
        /// <param name="parameters"></param>
        [Obsolete("O construtor SOLRITRAServerLog(IDbServices dbs, SOLRITRAParamsProc parameters) está obsoleto, \r\npor favor usar o método estático CreateSOLRITRAServerLog(dbs, SOLRITRAParamsProc parameters) pois retorna o \r\nIRMSServerLog considerando execução em testes unitários (Mocks)")]
        protected SOLRITRAServerLog(GARMEREL.Lib.Data.IDbServices dbs, SOLRITRAParamsProc parameters)
        {
            DBS = dbs;
            Parameters = parameters;
            LogList = CollectionsUtil.CreateCaseInsensitiveHashtable();
        }

        /// <summary>
        /// Prepara o acesso aos arquivos de LOG
        /// </summary>
        [Obsolete("O construtor SOLRITRAServerLog(string processId, string executionId) está obsoleto, \r\npor favor usar o método estático CreateSOLRITRAServerLog(string processId, string executionId) pois retorna o \r\nIRMSServerLog considerando execução em testes unitários (Mocks)")]
        protected SOLRITRAServerLog(string processId, string executionId)
        {
            DBS = null;
            Parameters = null;
            LogList = CollectionsUtil.CreateCaseInsensitiveHashtable();
            _processId = processId;
            _executionId = executionId;
        }

        [DataMember(Order = 2)]
        string ProcessId
        {
            get
            {
                if(Parameters != null)
                    return Parameters.ActionName;
                return _processId;
            }
            set
            {
                _processId = value;
            }
        }

        [DataMember(Order = 2)]
        string ExecutionId
        {
            get
            {
                if(Parameters != null)
                    return Parameters.ExecutionId;
                return _executionId;
            }
            set
            {
                _executionId = value;
            }
        }
        #endregion

        /// <summary>
        /// Obtém o diretório em que um archivo de logs está contido
        /// </summary>
        /// <returns></returns>
        public string GetLogPath()
        {
            var rootPath = Settings.Default.GetValue<string>(RMSCONFIGOPTIONSENUM.IDLoggingProcessFolderLocation, true);
            if (string.IsNullOrEmpty(rootPath))
               rootPath = SOLRITRAUtils.GetAssemblyPath(System.Reflection.Assembly.GetExecutingAssembly());

            var lReturn = string.Format(@"{0}\Processos\Logs\{1}\{2}\", rootPath, ProcessId, ExecutionId).Replace('\\', Path.DirectorySeparatorChar);
            
            return lReturn;
        }

        /// <summary>
        ///   Abre um archivo de log.
        /// </summary>
        /// <param name="logName">Nome do archivo de log</param>
        public void Open(string logName)
        {
            Open(logName, false);
        }

        /// <summary>
        ///   Abre um archivo de log.
        /// </summary>
        /// <param name="logName">Nome do archivo de log</param>
        /// <param name="appendIfExists">Caso o arquivo já exista continua escrevendo nele, e não começa novamente um novo arquivo.</param>
        public void Open(string logName, bool appendIfExists)
        {
            if(LogIsOpen(logName))
                throw new ApplicationException(String.Format(Properties.Resources.SLibValidPSLogJaFoiDefinido, logName));

            var path = this.GetLogPath();

            SOLRITRATracklog.Verbose(LogOption.SOLRITRAInitAll, RmLib.Lib.ServerLog, "ServerLog - Criando arquivo de Log: Diretório: '{logPath}', ProcessId: '{ProcessId}', ExecutionId: '{ExecutionId}'", path, ProcessId, ExecutionId);

            if (!Directory.Exists(path))
            {
                SOLRITRATracklog.Debug(LogOption.SOLRITRAInitAll, RmLib.Lib.ServerLog, "ServerLog - Criando diretório: {logPath}", path);
                Directory.CreateDirectory(path);
                SOLRITRATracklog.Debug(LogOption.SOLRITRAInitAll, RmLib.Lib.ServerLog, "ServerLog - Diretório criado com sucesso: {logPath}", path);
            }

            string filePath = GetLogFileName(logName);

            StreamWriter writeLog = File.Exists(filePath) && appendIfExists ? File.AppendText(filePath) : File.CreateText(filePath);
            writeLog.AutoFlush = true;

            LogList.Add(logName, writeLog);
        }

        /// <summary>
        ///   Fecha o acesso a um archivo de log.
        /// </summary>
        /// <param name="logName"></param>
        public void Close(string logName)
        {
            if (!LogIsOpen(logName))
                throw new ApplicationException(string.Format(Properties.Resources.SLibValidPSLogNaoFoiDefinido, logName));
            StreamWriter writeLog = (StreamWriter)LogList[logName];
            writeLog.Flush();
            writeLog.Close();
            writeLog = null;
            LogList.Remove(logName);
        }

        /// <summary>
        ///   Escreve no archivo de log em uso.
        /// </summary>
        /// <param name="logName">Nome do archivo de log.</param>
        /// <param name="text">Cadeia de caracteres a ser gravada.</param>
        public void Write(string logName, string text)
        {
            if(!LogIsOpen(logName))
                throw new ApplicationException(String.Format(Properties.Resources.SLibValidPSLogNaoFoiDefinido, logName));
            StreamWriter lLog = (StreamWriter) LogList[logName];
            lLog.WriteLine(text);
        }

        /// <summary>
        /// Grava uma mensagem em um arquivo do log.
        /// </summary>
        /// <param name="logId">"ID do log"</param>
        /// <param name="message">"Cadeia de caracteres a ser gravada" + "</param>
        /// <param name="pars">Parâmetros da mensagem</param>
        public void Write(string logId, string message, params Object[] pars)
        {
            Write(logId, string.Format(message, pars));
        }

        /// <summary>
        /// Lê o conteúdo de um arquivo de log.
        /// </summary>
        /// <param name="logName">Caminho físico do archivo de log.</param>
        /// <returns>Conteúdo do log (string).</returns>
        private string Read(string logName)
        {
            string lReturn = string.Empty;

            FileInfo lFileInfo = new FileInfo(logName);
            if(lFileInfo.Exists)
            {
                try
                {
                    using(FileStream lFileStream = new FileStream(lFileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        using(StreamReader lStreamReader = new StreamReader(lFileStream))
                        {
                            lReturn = lStreamReader.ReadToEnd();
                        }
                    }
                }
                catch(Exception)
                {
                    SOLRITRATracklog.Warning(LogOption.SOLRITRAInitAll, RmLib.Lib.ServerLog, "Não foi possível abrir o arquivo: {logName}", logName);
                }
            }

            return lReturn;
        }

        private DataRow GetLogRow(string logName)
        {
            if (Parameters != null && Parameters.SaveLogInDatabase)
            {
                var lDataTable = DBS.QuerySelect(
                        "GJOBXLOG",
                        @"SELECT IDJOB, IDEXECUCAO, LOGNAME, LOGDATE, LOGTEXT
          FROM GJOBXLOG (NOLOCK)
          WHERE IDJOB = :IDJOB
            AND IDEXECUCAO = :IDEXECUCAO
            AND LOGNAME = :LOGNAME", Parameters.JobID.ID, Parameters.JobID.ExecID, logName);
                if (lDataTable.Rows.Count > 0)
                    return lDataTable.Rows[0];
            }

            return null;        
        }

        /// <summary>
        /// Obtém o conteúdo do log como texto
        /// </summary>
        /// <param name="logName"></param>
        /// <returns></returns>
        public string GetLog(string logName)
        {
            var dr = GetLogRow(logName);
            if (dr != null && dr["LOGTEXT"] != DBNull.Value)
                return System.Text.Encoding.UTF8.GetString(dr["LOGTEXT"] as byte[]);

            if (!Directory.Exists(this.GetLogPath()))
                return String.Empty;

            return Read(this.GetLogFileName(logName));
        }

        /// <summary>
        /// Lista os arquivos de log do processo.
        /// </summary>
        /// <returns></returns>
        public string[] GetLogList()
        {
            string[] lLogList = null;

            if(Parameters != null && Parameters.SaveLogInDatabase)
            {
                var lDataTable = DBS.QuerySelect(
                                                "GJOBXLOG",
                                                "SELECT LOGNAME FROM GJOBXLOG (NOLOCK) WHERE IDJOB = :IDJOB AND IDEXECUCAO = :IDEXECUCAO", Parameters.JobID.ID, Parameters.JobID.ExecID);

                if (lDataTable.Rows.Count > 0)
                {
                    lLogList = new string[lDataTable.Rows.Count];

                    for (int lIndex = 0; lIndex < lDataTable.Rows.Count; lIndex++)
                        lLogList[lIndex] = Convert.ToString(lDataTable.Rows[lIndex]["LOGNAME"]);
                }
            }

            if(lLogList == null)
            {
                var dir = this.GetLogPath();

                if (!Directory.Exists(dir))
                {//se diretorio não existe retorna vazio
                    lLogList = new string[] { };
                }
                else
                {
                    lLogList = Directory.GetFiles(dir);
                    for (int lIndex = 0; lIndex < lLogList.Length; lIndex++)
                    {
                        FileInfo lFileInfo = new FileInfo(lLogList[lIndex]);
                        string lExtension = lFileInfo.Extension;
                        lLogList[lIndex] = lFileInfo.Name.Replace(lExtension, "");
                    }
                }

            }
            return lLogList;
        }

        /// <summary>
        /// Apaga o log do processo
        /// </summary>
        /// <param name="logName">nome do log</param>
        public void Delete(string logName)
        {
            var dr = GetLogRow(logName);
            if (dr != null)
            {//remove do banco de dados
                dr.Delete();
                DBS.QueryUpdate(dr.Table);
                return;
            }

            if (logName == "*")
            {
                //remove diretório de log das instancias da job.
                var dir = this.GetLogPath();

                if (Directory.Exists(dir))
                {
                    try
                    {
                        Directory.Delete(dir, true);
                    }
                    catch (Exception e1)
                    {//arquivo podem estar bloqueados.
                        SOLRITRATracklog.Error(LogOption.SOLRITRAInitAll, RmLib.Lib.ServerLog, "ServerLog - Ocorreu um erro ao tentar apagar diretório: " + dir, e1);
                    }
                }
                return;
            }

            //remove o arquivo.
            var lFilePath = GetLogFileName(logName);
            if (File.Exists(lFilePath))
            {
                try
                {
                    SOLRITRATracklog.Debug(LogOption.SOLRITRAInitAll, RmLib.Lib.ServerLog, "ServerLog - Tentando apagar arquivo: {fileName}", lFilePath);
                    File.Delete(lFilePath);
                    SOLRITRATracklog.Debug(LogOption.SOLRITRAInitAll, RmLib.Lib.ServerLog, "ServerLog - Arquivo {fileName}, excluído com sucesso!", lFilePath);
                }
                catch (Exception e1)
                {//arquivo podem estar bloqueados.
                    SOLRITRATracklog.Error(LogOption.SOLRITRAInitAll, RmLib.Lib.ServerLog, "ServerLog - Ocorreu um erro ao tentar apagar arquivo: " + lFilePath, e1);
                    return;
                }
            }


            DirectoryInfo logPath = new DirectoryInfo(System.IO.Path.GetDirectoryName(lFilePath));

            if (logPath.Exists && !logPath.EnumerateFiles().Any())
            {//se diretorio não possui mais arquivo, deleta diretorio.
                try
                {
                    SOLRITRATracklog.Debug(LogOption.SOLRITRAInitAll, RmLib.Lib.ServerLog, "ServerLog - Tentando apagar diretório: {dir}", logPath.FullName);
                    logPath.Delete(true);
                    SOLRITRATracklog.Debug(LogOption.SOLRITRAInitAll, RmLib.Lib.ServerLog, "ServerLog - Diretório {dir}, excluído com sucesso!", logPath.FullName);
                }
                catch (Exception e1)
                {//arquivo podem estar bloqueados.
                    SOLRITRATracklog.Error(LogOption.SOLRITRAInitAll, RmLib.Lib.ServerLog, "ServerLog - Ocorreu um erro ao tentar apagar pasta pai, diretório: " + logPath.FullName, e1);
                }
            }
        }

        /// <summary>
        /// Obtém os bytes que compõe o arquivo de Log
        /// </summary>
        /// <param name="logName">O nome do arquivo de Log</param>
        /// <returns>Retorna o byte[] referente ao arquivo de log</returns>
        public byte[] GetLogFile(string logName)
        {
            byte[] lLogBytes = null;

            DataRow dr = GetLogRow(logName);
            if(dr != null)
            {
                if(dr["LOGTEXT"] != DBNull.Value)
                    lLogBytes = dr["LOGTEXT"] as byte[];
            }
            else
            {
                string file = GetLogFileName(logName);

                if(File.Exists(file))
                {
                    using(var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        int length = (int)stream.Length;
                        lLogBytes = new byte[length];
                        stream.Read(lLogBytes, 0, length);
                        stream.Close();
                    }
                }
            }
            return lLogBytes;
        }

        /// <summary>
        /// Quantidade de Logs abertos
        /// </summary>
        public int Count
        {
            get
            {
                return LogList.Count;
            }
        }

        /// <summary>
        /// Retornar o caminho físico do log, incluindo o nome do arquivo com a extensão .log.
        /// </summary>
        /// <param name="logName">Nome do log</param>
        /// <returns>Caminho físico do arquivo com extensão .log</returns>
        private string GetLogFileName(string logName)
        {
            string path = this.GetLogPath();
            string lReturn = path + logName + ".log";
            return lReturn;
        }

        #region IFactoryItem Members

        public string FactoryItemName()
        {
            return this.GetType().FullName;
        }

        #endregion
    }
}
