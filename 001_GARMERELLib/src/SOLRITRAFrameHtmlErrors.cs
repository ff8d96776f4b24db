/*
 * Gathers the error codes returned for frame and HTML5 requests into one shared object, each
 * ErrorCode pairing a four-digit code string with a message from Resources. The codes are instance
 * fields, so callers read them through Instance, which creates the object once under a lock and
 * returns that same object on every later access.
 */
using GARMEREL.Lib.Properties;

namespace GARMEREL.Lib
{
	/// <summary>
	/// Códigos dos Erros exibidos no Frame/HTML5.
	/// O código de erro será o erro retornado ao RM Web Services, e exibido em IFaultException que já foi convertido para JsonException.
	/// </summary>
	public sealed class SOLRITRAFrameHtmlErrors
	{
		public readonly ErrorCode MSG_0001 = new ErrorCode("0001", Resources.SLibFrameHTMLIdDoesNotBelongsToRegisterInDatabase);
		public readonly ErrorCode MSG_0002 = new ErrorCode("0002", "");
		public readonly ErrorCode MSG_0003 = new ErrorCode("0003", Resources.SLibFrameHTMLRecordNotFoundInDatabase);
		public readonly ErrorCode MSG_0004 = new ErrorCode("0004", "");

		public readonly ErrorCode MSG_0005 = new ErrorCode("0005", Resources.SLibFrameHTMLNoDataInRequestToInsert);
		public readonly ErrorCode MSG_0006 = new ErrorCode("0006", Resources.SLibFrameHTMLCreateRecordFailed);
		public readonly ErrorCode MSG_0007 = new ErrorCode("0007", "");

		public readonly ErrorCode MSG_0008 = new ErrorCode("0008", Resources.SLibFrameHTMLNoDataInRequestToUpdate);
		public readonly ErrorCode MSG_0009 = new ErrorCode("0009", Resources.SLibFrameHTMLNoChangesToSave);
		public readonly ErrorCode MSG_0010 = new ErrorCode("0010", Resources.SLibFrameHTMLOnlyUpdateOneRegisterPerRequest);
		/// <summary>
		/// MSG_0011 reuses the message of MSG_0009, and MSG_0015 reuses that of MSG_0012, so only
		/// the code string tells each pair apart.
		/// </summary>
		public readonly ErrorCode MSG_0011 = new ErrorCode("0011", Resources.SLibFrameHTMLNoChangesToSave);
		public readonly ErrorCode MSG_0012 = new ErrorCode("0012", Resources.SLibFrameHTMLRegisterDoesNotExistOrCannotBeFound);
		public readonly ErrorCode MSG_0013 = new ErrorCode("0013", "");

		public readonly ErrorCode MSG_0014 = new ErrorCode("0014", Resources.SLibFrameHTMLDeleteRecordFailed);
		public readonly ErrorCode MSG_0015 = new ErrorCode("0015", Resources.SLibFrameHTMLRegisterDoesNotExistOrCannotBeFound);
		public readonly ErrorCode MSG_0016 = new ErrorCode("0016", "");

		public readonly ErrorCode MSG_0017 = new ErrorCode("0017", Resources.SLibFrameHTMLMasterTableNotFound);
		public readonly ErrorCode MSG_0018 = new ErrorCode("0018", Resources.SLibFrameHTMLZoomValuesNotFound);

		//---------------------------
		// Implementação do Singleton
		//---------------------------
		private SOLRITRAFrameHtmlErrors() { }
		/// <summary>
		/// volatile keeps a thread that reads instance without taking the lock from seeing a
		/// reference to an object whose constructor has not finished.
		/// </summary>
		private static volatile SOLRITRAFrameHtmlErrors instance;
		private static object syncRoot = new object();

		public static SOLRITRAFrameHtmlErrors Instance
		{
			get
			{
				// This outer check lets every call after the first return without locking.
				if (instance == null)
				{
					lock (syncRoot)
					{
						// Two threads can both pass the outer check, so this second check lets
						// only the first to hold the lock create the object, and the other reuses
						// it.
						if (instance == null)
							instance = new SOLRITRAFrameHtmlErrors();
					}
				}

				return instance;
			}
		}
	}
}
