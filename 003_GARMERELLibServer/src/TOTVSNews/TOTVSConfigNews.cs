using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Server.TOTVSNews
{
	/// <summary>
	/// Configuração das notícias TOTVS, lida do JSON publicado pela VALRELIN. O primeiro commit não lê nenhum membro
	/// desta configuração; sem rede ou com o endereço inacessível, a configuração vem vazia (nenhuma notícia).
	/// </summary>
	[Serializable]
	[DataContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
	public class TOTVSConfigNews
	{
		private const string API_URL = "https://news-storage.example/news-config-v2/TOTVSNews.json";

		/// <summary>
		/// Lê a configuração das notícias do endereço publicado (tempo limite de 3 segundos).
		/// </summary>
		public static TOTVSConfigNews CreateInstance()
		{
			if (NetworkInterface.GetIsNetworkAvailable())
			{
				try
				{
					using (var client = new CustomWebClient(3000))
					{
						var json = client.DownloadString(API_URL);
						var news = (TOTVSConfigNews)SOLRITRAJsonSerializer.Deserialize(json, typeof(TOTVSConfigNews), new SOLRITRAJsonSerializerSettings());
						if (news != null)
							return news;
					}
				}
				catch (Exception ex)
				{
					Trace.WriteLine("Não foi possível ler a configuração das notícias TOTVS: " + ex.Message);
				}
			}
			return new TOTVSConfigNews();
		}
	}
}
