namespace GARMEREL.Lib
{
	/// <summary>
	/// Código e mensagem de um erro.
	/// </summary>
	public class ErrorCode
	{
		public ErrorCode(string code, string message)
		{
			Code = code;
			Message = message;
		}

		public string Code { get; private set; }

		public string Message { get; private set; }
	}
}
