namespace GARMEREL.Lib
{
	/// <summary>
	/// Define comportamentos para um servidor de log.
	/// </summary>
	public interface IRMSServerLog : IFactoryItem
	{
		/// <summary>
		/// Obtem o caminho onde os logs ficam armazenados.
		/// </summary>
		string GetLogPath();

		/// <summary>
		/// Abre um log se ele não estiver aberto.
		/// </summary>
		/// <param name="logName">Nome do log.</param>
		void Open(string logName);

		/// <summary>
		/// Abre um log se ele não estiver aberto.
		/// </summary>
		/// <param name="logName">Nome do log.</param>
		/// <param name="appendIfExists">Informa se o log será criado em modo de append.</param>
		void Open(string logName, bool appendIfExists);

		/// <summary>
		/// Fecha o log.
		/// </summary>
		/// <param name="logName">Nome do Log.</param>
		void Close(string logName);

		/// <summary>
		/// Grava o texto no log corrente.
		/// </summary>
		/// <param name="logName">Nome do log.</param>
		/// <param name="text">Texto a ser gravado.</param>
		void Write(string logName, string text);

		/// <summary>
		/// Grava a mensagem com os parâmetros enviados.
		/// </summary>
		/// <param name="logId">Nome do log.</param>
		/// <param name="message">Mensagem a ser gravada.</param>
		/// <param name="pars">Parametros da Mensagem</param>
		void Write(string logId, string message, params object[] pars);

		/// <summary>
		/// Retorna o conteúdo do log corrente.
		/// </summary>
		/// <param name="logName">Nome do log.</param>
		string GetLog(string logName);

		/// <summary>
		/// Obtém a lista de nomes de logs.
		/// </summary>
		string[] GetLogList();

		/// <summary>
		/// Deletar arquivo de log.
		/// </summary>
		/// <param name="logName">Nome de log.</param>
		void Delete(string logName);

		/// <summary>
		/// Obtém um arquivo de log.
		/// </summary>
		/// <param name="logName">Nome do log</param>
		byte[] GetLogFile(string logName);

		/// <summary>
		/// Obtém o numero de logs
		/// </summary>
		int Count { get; }

		/// <summary>
		/// Informa se um log está aberto.
		/// </summary>
		/// <param name="logName">Nome do log.</param>
		bool LogIsOpen(string logName);
	}
}
