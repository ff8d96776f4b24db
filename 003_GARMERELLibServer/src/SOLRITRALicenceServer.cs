using System;
using System.Data;
using GARMEREL.Lib.GParams;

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
		/// Grava o endereço do License Server em GPARAMS. O CRC de licença (CONTROLELIC) tem de estar válido antes;
		/// depois da gravação ele é recalculado, como a tela de parâmetros de licença faz.
		/// </summary>
		public void SaveLicenceServerAddress(string serverIp, int serverPort)
		{
			InitServer();
			using (var crcManagement = CreateModule<IGParamsCRCManagement>("GParamsModule"))
			{
				if (!crcManagement.CheckCRCParamsLicense())
					SOLRITRAException.Throw(Properties.Resources.SLibValidCRCLicensaGPARAMSInvalido);

				DBS.QueryExec(@"UPDATE GPARAMS SET LICENCESERVERADDRESS = :LICENCESERVERADDRESS, LICENCESERVERPORT = :LICENCESERVERPORT,
					RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE", serverIp, serverPort, SOLRITRAContextManager.Principal.Identity.Name);
				crcManagement.UpdateCRCParamsLicense();
			}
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
