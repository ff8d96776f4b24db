/*
 * Copies one user's saved grid layouts to other users. DoExecute first expands the selected
 * profiles into their member users and adds each one to the parameters' GUSUARIO table unless it
 * is already there. Then, for each chosen layout name, it clones the source user's GUSRGRIDPREF
 * row for every target user and saves the new rows. GetLayoutNames lists the layouts a user has
 * saved for one grid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
	[SOLRITRAServerInfo("", "")]
	[SOLRITRAServerSecurityInfo("Cópia da Configuração da Visão")]
	public class SOLRITRAManageLayoutViewProc : SOLRITRAProcess, IRMSManageLayoutViewServer
	{
		protected override void DoReadParams(out SOLRITRAParamsProc paramsProc, object ownerData)
		{
			paramsProc = new SOLRITRAManageLayoutViewParamsProc();
		}

		protected override void DoExecute(SOLRITRAParamsProc Params)
		{
			SOLRITRAManageLayoutViewParamsProc params1 = (SOLRITRAManageLayoutViewParamsProc)Params;
			SOLRITRASecurityUtilsServer securityUtils = new SOLRITRASecurityUtilsServer();
			DataTable seleciona_perfil = params1.DtUsers.Tables["GPERFIL"];
			DataTable seleciona_usuario = params1.DtUsers.Tables["GUSUARIO"];
			foreach (DataRow dataRow in seleciona_perfil.Rows)
			{
				DataTable usrPerfil = securityUtils.GetUsrPerfil(Convert.ToString(dataRow["CODSISTEMA"]), Convert.ToString(dataRow["CODPERFIL"]));
				foreach (DataRow row in usrPerfil.Rows)
				{
					// Single quotes are doubled so that a user code containing a quote still forms
					// a valid DataTable.Select filter; users shared by several profiles are added
					// only once.
					if (seleciona_usuario.Select(string.Format("CODUSUARIO = '{0}'", Convert.ToString(row[0]).Replace("'", "''"))).Length == 0)
						seleciona_usuario.Rows.Add(row[0]);
				}
			}
			foreach (string layoutName in params1.LayoutNames)
			{
				DataTable dataTable2 = DBS.QuerySelect("GUSRGRIDPREF", "SELECT * FROM GUSRGRIDPREF (NOLOCK) WHERE CODUSUARIO = :CODUSUARIO AND GRIDID = :GRIDID AND LAYOUTNAME = :LAYOUTNAME", params1.CodUsuario, params1.GridID, layoutName);
				// The source user must own this layout; with no matching row, Rows[0] throws and
				// the copy stops.
				DataRow dataRow = dataTable2.Rows[0];
				foreach (DataRow row in seleciona_usuario.Rows)
				{
					// With OverwriteLayout, the target's row is deleted and always recreated;
					// otherwise a copy is added only when the target has no layout of that name.
					if (params1.OverwriteLayout)
						DBS.QueryExec("DELETE FROM GUSRGRIDPREF WHERE CODUSUARIO = :CODUSUARIO AND GRIDID = :GRIDID AND LAYOUTNAME = :LAYOUTNAME", Convert.ToString(row["CODUSUARIO"]), params1.GridID, layoutName);
					if (params1.OverwriteLayout || !DBS.QueryFind("SELECT 1 FROM GUSRGRIDPREF (NOLOCK) WHERE CODUSUARIO = :CODUSUARIO AND GRIDID = :GRIDID AND LAYOUTNAME = :LAYOUTNAME", new object[3]
					{
						Convert.ToString(row["CODUSUARIO"]),
						params1.GridID,
						layoutName
					}))
					{
						// Clones every column value of the source row; the target user code is
						// then swapped in, so the new row differs only in CODUSUARIO.
						object[] itemArray = new object[dataRow.ItemArray.Length];
						dataRow.ItemArray.CopyTo(itemArray, 0);
						DataRow row1 = dataTable2.NewRow();
						row1.ItemArray = itemArray;
						row1["CODUSUARIO"] = row["CODUSUARIO"];
						dataTable2.Rows.Add(row1);
					}
				}
				// Persists the rows added for this layout name; AcceptChanges then marks them
				// unchanged.
				DBS.QueryUpdate(dataTable2);
				dataTable2.AcceptChanges();
			}
		}

		public DataTable GetLayoutNames(string codUsuario, string gridID)
		{
			InitServer();
			return DBS.QuerySelect("GUSRGRIDPREF", "SELECT LAYOUTNAME FROM GUSRGRIDPREF (NOLOCK) WHERE CODUSUARIO = :CODUSUARIO AND GRIDID = :GRIDID", codUsuario, gridID);
		}
	}
}
