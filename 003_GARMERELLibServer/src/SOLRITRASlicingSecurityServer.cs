/*
 * Reports whether the logged-in user may slice jobs for a given job server, and within what
 * bounds. The query runs under uncommitted isolation. It reads the active slicing profiles for the
 * user's company and that server which the user also holds, and groups them into one row with the
 * lowest minimum and the highest maximum.
 */
using System.Data;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Server.Properties;

namespace GARMEREL.Lib.Server
{
	[SOLRITRAServerInfo(typeof(Resources), nameof(Resources.SRMSSliceableData), "G")]
	public class SOLRITRASlicingSecurityServer : SOLRITRAServer, IRMSSlicingSecurityServer
	{
		protected override RMSDBIsolationLevel DefaultIsolationLevel { get { return RMSDBIsolationLevel.ReadUncommited; } }

		public SlicingSecurityItem GetSlicingSecurity(string jobServerName)
		{
			InitServer();

			var principal = SOLRITRAContextManager.Principal;
			var codColigada = principal.CodColigada.Value;
			var externalUser = principal.ExternalUser;

			using (DataTable aDT = DBS.QuerySelect("GSLCJOBPERFIL", @"	  SELECT CODCOLIGADA, MAX(ATIVO)  CANSLICEPROCESS, MIN(MINJOB) MINSLICINGVALUE, 
          MAX(MAXJOB) MAXSLICINGVALUE from GSLCJOBPERFIL TB (NOLOCK)
	            WHERE ATIVO = 1 AND CODCOLIGADA = :P01 AND JOBSERVERNAME = :P02
	            AND EXISTS( SELECT 1 FROM GUSRPERFIL(NOLOCK) WHERE CODCOLIGADA = TB.CODCOLIGADA AND CODPERFIL = TB.CODPERFIL 
              AND CODUSUARIO = :P03) GROUP BY CODCOLIGADA", codColigada, jobServerName, externalUser))
			{
				// No matching profile yields no row, so slicing is denied and both bounds are 0;
				// e.g. profiles allowing 2 to 10 and 5 to 20 give 2 and 20.
				var canSlice = aDT.Rows.Count > 0;

				var ret = new SlicingSecurityItem
				{
					CanSliceProcess = canSlice,
					CodColigada = codColigada,
					MinSlicingValue = canSlice ? SOLRITRAConvert.ToInt32(aDT.Rows[0]["MINSLICINGVALUE"]) : 0,					
					MaxSlicingValue = canSlice ? SOLRITRAConvert.ToInt32(aDT.Rows[0]["MAXSLICINGVALUE"]) : 0,
					UserName = externalUser
				};

				return ret;
			}
		}
	}
}
