using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Item do log de servidor: uma operação de servidor, módulo ou DbServices, com tempo, resultado e erro.
    /// Preenchido pelos interceptadores e servidores e gravado por <see cref="SOLRITRAServerLogItemHelper.PushLog"/>.
    /// </summary>
    [Serializable]
    public class SOLRITRAServerLogItem
    {
        #region Construtores

        /// <summary>
        /// Cria um item com a data e a máquina da operação.
        /// </summary>
        /// <param name="intercepted">true quando o item é criado por um interceptador (proxy Castle).</param>
        public static SOLRITRAServerLogItem Factory(bool intercepted)
        {
            return new SOLRITRAServerLogItem
            {
                Date = DateTime.Now,
                MachineName = Environment.MachineName,
                Intercepted = intercepted
            };
        }

        #endregion

        #region Origem

        public DateTime Date { get; set; }

        public string MachineName { get; set; }

        public bool Intercepted { get; set; }

        public long Sequencial { get; set; }

        #endregion

        #region Operação

        public string ServerName { get; set; }

        public string ServerOperation { get; set; }

        public string TargetType { get; set; }

        public string[] OperationDetails { get; set; }

        public TimeSpan Elapsed { get; set; }

        public string Context { get; set; }

        public string ContextData { get; set; }

        #endregion

        #region Banco de dados

        public string DatabaseName { get; set; }

        public string OSVersion { get; set; }

        public string LogData { get; set; }

        #endregion

        #region Resultado

        public string ResultData { get; set; }

        public int RowCount { get; set; }

        public int ColumnCount { get; set; }

        public int TableCount { get; set; }

        #endregion

        #region Erro

        public bool HasErrors { get; set; }

        /// <summary>Ambiente (desktop, portal, FrameHTML...) do contexto da chamada.</summary>
        public SOLRITRAEnvironment EnvironmentRM { get; set; }

        public bool InterceptError { get; set; }

        public string ErrorMessage { get; set; }

        public string ErrorDetails { get; set; }

        #endregion
    }
}
