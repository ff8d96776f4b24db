using System;
using System.Collections.Generic;
using System.Data;

namespace GARMEREL.Lib
{
	/// <summary>
	/// Gerencia o contexto utilizado nos WebServices (Frame/HTML5).
	/// </summary>
	public class SOLRITRAFrameHtmlContextManager
	{
    /// <summary>
    /// Preenche o contexto com o valor obtido da tabela GLBContextHistory
    /// </summary>
    /// <returns>SOLRITRAFrameHtmlContext com o último contexto do usuário existente na tabela GLBContextHistory</returns>
    public static SOLRITRAFrameHtmlContext LoadLastUserContext(SOLRITRAContext cxt)
    {
      PrepareContext(cxt.CodUsuario, cxt);
      return new SOLRITRAFrameHtmlContext(cxt);
    }

    /// <summary>
    /// Salva o último contexto do usuário na tabela GLBContextHistory
    /// </summary>
    public static void SaveLastUserContext(SOLRITRAFrameHtmlContext htmlCxt)
    {
      SOLRITRAContext cxt = htmlCxt.ToSOLRITRAContext();

      // Salva na tabela glbcontexthistory (antiga glbcontextarq)
      cxt.SetLastContext();

      // Salva na tabela glbcontextarq (antiga glbcontext)
      cxt.SetLastColigada();
    }

		/// <summary>
		/// Retorna uma lista de opções do campo informado (ComboBox)
		/// </summary>
		/// <param name="item">Campo</param>
		/// <param name="module">Produto</param>
		/// <returns>Lista de SOLRITRAFrameHtmlContextItemOption</returns>
		public static List<SOLRITRAFrameHtmlContextItemOption> GetContextItemOptions(SOLRITRAContext context, string item, string module)
		{
			DataSet ds = null;
			using (IRMSContextServer ctxServer = SOLRITRABroker.CreateServer<IRMSContextServer>("SOLRITRAContextServer"))
			{
				ds = ctxServer.GetPropertyOptions(context, item, module);
			}

			using (DataTable dt = ds.Tables["Options"])
			{
				DataColumn dtDescriptionColumn = dt.Columns[0];
				DataColumn dtValueColumn = dt.Columns[1];

				List<SOLRITRAFrameHtmlContextItemOption> list = new List<SOLRITRAFrameHtmlContextItemOption>(dt.Rows.Count + 1);

				// Processa as opções
				foreach (DataRow r in dt.Rows)
				{
					list.Add(new SOLRITRAFrameHtmlContextItemOption()
					{
						Description = Convert.ToString(r[dtValueColumn]),
						Value = r[dtDescriptionColumn]
					});
				}

				return list;
			}
		}

		/// <summary>
		/// Obtém a mensagem do campo (Description, NoOptionsMessage)
		/// </summary>
		public static void GetContextItemMessages(SOLRITRAContext context, string item, ref string message, ref string noOptionMessage)
		{
			// Obtém a mensagem do campo
			ContextPropertyInfo info = SOLRITRAFrameHtmlContext.GetContextPropertyInfo(item, context);
			if (info == null)
				return;

			message = info.Description;
			noOptionMessage = info.NoOptionsMessage;
		}

		private static void PrepareContext(string username, SOLRITRAContext cxt)
		{
			SetColigada(cxt);
			cxt.Assign(cxt.ContextServer.GetLastContext(username), false);
		}

		private static int SetColigada(SOLRITRAContext cxt)
		{
			int resultado = cxt.GetLastColigada();
			bool foiGravado = false;

			if (resultado == -1)
			{
				resultado = cxt.GetFirstAllowedCol();
				if (resultado != -1)
					foiGravado = true;
			}

			cxt.CodColigada = resultado;

			if (foiGravado)
				cxt.SetLastColigada();

			return resultado;
		}
	}
}
