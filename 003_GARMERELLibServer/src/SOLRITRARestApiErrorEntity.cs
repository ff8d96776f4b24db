using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json.Serialization;

namespace GARMEREL.Lib.Server
{
	/// <summary>
	/// Entidade para mapeamento das informações de erro das chamadas de APIs REST
	/// </summary>
	[DataContract(Name = "error", Namespace = "http://www.vendor.example/")]
	[Serializable()]
	public class SOLRITRARestApiErrorEntity
	{
		/// <summary>
		/// Código do erro
		/// </summary>
		[DataMember(Name = "code", Order = 1)]
		public string Code { get; set; } = string.Empty;

		/// <summary>
		/// Mensagem de erro
		/// </summary>
		[DataMember(Name = "message", Order = 2)]
		public string Message { get; set; } = string.Empty;

		/// <summary>
		/// Mensagem detalhada de erro
		/// </summary>
		[DataMember(Name = "detailedMessage", Order = 3)]
		public string DetailedMessage { get; set; } = string.Empty;

		/// <summary>
		/// URI de ajuda do erro
		/// </summary>
		[DataMember(Name = "helpUrl", Order = 4)]
		public string HelpUri { get; set; } = string.Empty;

		/// <summary>
		/// Detalhes do erro
		/// </summary>
		[DataMember(Name = "details", Order = 5)]
		public IList<SOLRITRARestApiErrorEntity> Details { get; set; } = new List<SOLRITRARestApiErrorEntity>();

		/// <summary>
		/// Cria uma instância de SOLRITRARestApiErrorEntity à partir de uma exception
		/// </summary>
		/// <param name="code">Código do erro</param>
		/// <param name="exception">Exception de origem do erro</param>
		/// <returns>Nova instância de SOLRITRARestApiErrorEntity</returns>
		public static SOLRITRARestApiErrorEntity Create(string code, Exception exception)
		{
			var entityError = new SOLRITRARestApiErrorEntity
			{
				Code = code,
				Message = exception.Message,
				HelpUri = exception.HelpLink,
				DetailedMessage = exception.StackTrace
			};

			FillDetails(code, exception, ref entityError);

			return entityError;
		}

		/// <summary>
		/// Tenta converter um json em SOLRITRARestApiErrorEntity
		/// </summary>
		/// <param name="jsonError">Json do erro</param>
		/// <param name="result">Nova instância de SOLRITRARestApiErrorEntity se convertido com êxito</param>
		/// <returns>Se a conversão do json em SOLRITRARestApiErrorEntity foi realizada com êxito</returns>
		public static bool TryParse(string jsonError, out SOLRITRARestApiErrorEntity result)
		{
			var success = true;

			var settings = new JsonSerializerSettings
			{
				Error = (sender, args) =>
				{
					success = false;
					args.ErrorContext.Handled = true;
				},
				MissingMemberHandling = MissingMemberHandling.Error
			};

			result = JsonConvert.DeserializeObject<SOLRITRARestApiErrorEntity>(jsonError, settings);

			return success;
		}

		/// <summary>
		/// Preenche os detalhes do erro de uma exception
		/// </summary>
		/// <param name="code">Código do erro</param>
		/// <param name="exception">Exception de origem do erro</param>
		/// <param name="errorEntity">Instância de SOLRITRARestApiErrorEntity de destino</param>
		private static void FillDetails(string code, Exception exception, ref SOLRITRARestApiErrorEntity errorEntity)
		{
			if (exception.InnerException != null)
			{
				var innerException = exception.InnerException;
				var innerError = new SOLRITRARestApiErrorEntity
				{
					Code = code,
					Message = innerException.Message,
					HelpUri = innerException.HelpLink,
					DetailedMessage = innerException.StackTrace
				};

				FillDetails(code, innerException, ref innerError);

				errorEntity.Details.Add(innerError);
			}
		}
	}
}
