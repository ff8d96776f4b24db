using System;
using System.Data;
using System.Linq;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Server.CrcBase;

namespace GARMEREL.Lib.Server
{
	/// <summary>
	/// Informações de licenciamento do alias: endereço do License Server (GPARAMS), intervalo de renovação das licenças,
	/// base de teste (GSISTEMA/GCOLIGADA) e alerta do supervisor.
	/// </summary>
	[SOLRITRAServerInfo("", "")]
	public class SOLRITRALicenceServer : SOLRITRAServer, IRMSLicenceServer
	{
		#region Constantes

		/// <summary>
		/// Ciclo de renovação das licenças consumidas, em milissegundos (5 minutos).
		/// </summary>
		private const int RenewIntervalMilliseconds = 5 * 60 * 1000;

		private const int DefaultLicenceServerPort = 5555;

		#endregion

		#region IRMSLicenceServer

		public int GetRenewInterval()
		{
			return RenewIntervalMilliseconds;
		}

		public void LoadLicenceServerAddress(out string serverIp, out int serverPort)
		{
			InitServer();
			using (var gparams = CreateModule<IGParamsModule>("GParamsModule"))
			{
				serverIp = gparams.CachedGParams.Licenceserveraddress ?? string.Empty;
				serverPort = gparams.CachedGParams.Licenceserverport ?? DefaultLicenceServerPort;
			}
		}

		/// <summary>
		/// Grava o endereço do License Server em GPARAMS e recalcula o CRC de licença (CONTROLELIC) da linha.
		/// </summary>
		public void SaveLicenceServerAddress(string serverIp, int serverPort)
		{
			InitServer();
			DataTable gparams = DBS.QuerySelect("GPARAMS", @"SELECT * FROM GPARAMS");
			if (gparams.Rows.Count == 0)
				throw new SOLRITRAApplicationException("GPARAMS não encontrado.");

			SOLRITRACrcSecurity crc = new SOLRITRACrcSecurity();
			foreach (DataRow row in gparams.Rows)
			{
				row["LICENCESERVERADDRESS"] = serverIp;
				row["LICENCESERVERPORT"] = serverPort;
				row["CONTROLELIC"] = crc.CalcCRCParamsLicence(row);
			}
			DBS.QueryUpdate(gparams);

			using (var gparamsCache = CreateModule<IGParamsCacheManagement>("GParamsModule"))
				gparamsCache.ClearCache();
		}

		/// <summary>
		/// Base de teste: o sistema global (G) usa o slot de base de teste e há uma só coligada ativa, a coligada TESTE.
		/// </summary>
		public bool IsTestBase()
		{
			InitServer();
			using (DataTable sistema = DBS.QuerySelect("GSISTEMA", @"SELECT CODSISTEMA, LICENCESERVERSLOT FROM GSISTEMA (NOLOCK) WHERE CODSISTEMA = 'G'"))
			{
				if (sistema.Rows.Count == 0 || SOLRITRAConvert.ToInt32(sistema.Rows[0]["LICENCESERVERSLOT"]) != SOLRITRALicence.SLOT_BASEDETESTE)
					return false;
			}

			using (DataTable coligada = DBS.QuerySelect("GCOLIGADA", @"SELECT NOME, NOMEFANTASIA, CGC FROM GCOLIGADA (NOLOCK) WHERE CODCOLIGADA > 0 AND ATIVO = 'T'"))
			{
				return coligada.Rows.Count == 1
					&& Convert.ToString(coligada.Rows[0]["NOME"]) == "TESTE"
					&& Convert.ToString(coligada.Rows[0]["NOMEFANTASIA"]) == "TESTE"
					&& Convert.ToString(coligada.Rows[0]["CGC"]) == "11.111.111/0001-91";
			}
		}

		public bool GetLicenceServerSupervisorAlert()
		{
			InitServer();
			using (var gparams = CreateModule<IGParamsModule>("GParamsModule"))
				return (gparams.CachedGParams.Licenceserversupervisoralert ?? 0) == 1;
		}

		#endregion
	}
}
