/*
 * Computes and verifies 16-bit control values for rows of user, profile, permission, company,
 * license, parameter, metadata and content tables, plus a few inputs that are not rows. Each
 * CalcCRC* method seeds a UInt16 accumulator with its own constant, feeds chosen fields in a fixed
 * order through the inherited IncCRC_* helpers, and returns the accumulator reinterpreted as
 * Int16. The matching CheckCRC* methods either compare that result with a value the caller
 * supplies, or pass the calc method, a table or row and a control column name (CONTROLE,
 * CONTROLELIC or CRC) to the inherited CheckCRC. Most calc methods leave the shared retirabrancos
 * flag set to true when they finish. CheckCRCEAI and CheckCRCColig compute once with the flag
 * false and again with it true, and accept a match from either pass.
 */
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Data.ORM;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.ImpExp;
using GARMEREL.Lib.Version;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GARMEREL.Lib.Server.CrcBase
{
	/// <summary>
	/// Declares no instance fields of its own. It relies on the inherited retirabrancos flag, the
	/// _DBS data access object, and the IncCRC_*, ConvertToDateTimeStr, CheckCRC and
	/// CalcCRCForStrAndIntFields helpers.
	/// </summary>
	internal class SOLRITRACrcSecurity : SOLRITRACrcBase
	{
		/// <summary>
		/// Loads one user's profile links, ordered by INDICE. Its columns are the five that
		/// CalcCRCUsrPerfil reads plus CONTROLE, which CheckCRCUsuario compares. The field is
		/// static and not readonly, so assigning it changes the query for every instance.
		/// </summary>
		internal static string ComandoGusrPerfil = "SELECT CODCOLIGADA, CODUSUARIO, CODSISTEMA, CODPERFIL, INDICE, CONTROLE \r\n" +
												"                       FROM GUSRPERFIL (NOLOCK) WHERE CODUSUARIO = :CODUSUARIO ORDER BY INDICE";
		/// <summary>
		/// Selects companies whose code is above zero, in ascending order. CalcCRCParams uses only
		/// the first row, the lowest positive CODCOLIGADA, and only its NOMEFANTASIA, CGC and NOME.
		/// Rows from this query have no address columns, so they cannot be passed to CalcCRCColig.
		/// </summary>
		internal const string ComandoColigada = "SELECT CODCOLIGADA, NOMEFANTASIA, CGC, NOME FROM GCOLIGADA (NOLOCK) WHERE CODCOLIGADA > 0 ORDER BY CODCOLIGADA";

		/// <summary>
		/// Produces three chained values for one company row, returned through the ref parameters.
		/// cnt1 covers identity fields, cnt2 covers contact and address fields, and cnt3 folds
		/// CONTROLACGC together with cnt1 and cnt2. The row must contain every column read here,
		/// because a missing column makes the DataRow indexer throw. Only DATALIMITELICENCAS may be
		/// absent.
		/// </summary>
		internal void CalcCRCColig(DataRow dr, ref Int16 cnt1, ref Int16 cnt2, ref Int16 cnt3)
		{
			UInt16 TmpCalc;

			// Each of the three blocks restarts the accumulator from its own seed, so cnt1 and
			// cnt2 are independent of each other.
			TmpCalc = 0x4CF9;

			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["CODCOLIGADA"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["NOMEFANTASIA"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["CGC"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["NOME"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["INSCRICAOESTADUAL"]), ref TmpCalc);
			// The cast reinterprets the 16 bits as signed. For example, an accumulator holding
			// 0xC7AB (51115) becomes -14421, so the stored CONTROLE1..3 values must be in the
			// signed range.
			cnt1 = (Int16)TmpCalc;

			TmpCalc = 0x9461;
			IncCRC_String(SOLRITRAConvert.ToString(dr["TELEFONE"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["FAX"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["EMAIL"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["RUA"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["NUMERO"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["COMPLEMENTO"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["BAIRRO"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["CIDADE"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["ESTADO"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["PAIS"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["CEP"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["IMPORTADA"]), ref TmpCalc);
			// A table without this column skips the step, so the same method serves schemas with
			// and without it. The date goes through ConvertToDateTimeStr like the other date
			// fields, not through SOLRITRAConvert.ToString.
			if (dr.Table.Columns.Contains("DATALIMITELICENCAS"))
				IncCRC_String(ConvertToDateTimeStr(dr["DATALIMITELICENCAS"]), ref TmpCalc);
			cnt2 = (Int16)TmpCalc;

			// cnt3 takes the final cnt1 and cnt2 as inputs, so the order of the three blocks is
			// required. Any change to a field in the first two blocks also changes the input to
			// cnt3.
			TmpCalc = 0xC7AB;
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["CONTROLACGC"]), ref TmpCalc);
			IncCRC_Integer(cnt1, ref TmpCalc);
			IncCRC_Integer(cnt2, ref TmpCalc);
			cnt3 = (Int16)TmpCalc;

			// The flag is left true whatever it was on entry. This is why CheckCRCColig sets it
			// false again before each first attempt.
			retirabrancos = true;
		}

		/// <summary>
		/// Folds an integration type code and an update timestamp into one value, starting from the
		/// same seed as the company identity block. CheckCRCEAI calls this twice with different
		/// retirabrancos settings.
		/// </summary>
		internal Int16 CalcCRCEAI(Int16 typeEAI, DateTime updateDate)
		{
			UInt16 TmpCalc;
			TmpCalc = 0x4CF9;
			IncCRC_Integer(typeEAI, ref TmpCalc);
			IncCRC_Datetime(updateDate, ref TmpCalc);
			retirabrancos = true;
			return (Int16)TmpCalc;
		}

		[Obsolete("O Método informado será descontinuado. Necessário alinhamento com a Engenharia pois o Masterkey usa.")]
		internal Int16 CalcCRCUsuarioUpTo_12121(DataRow dr)
		{
			UInt16 TmpCalc;
			// Takes the unsigned result of UpTo_12116 directly, so the chain continues from the
			// raw accumulator. The base method has already set retirabrancos to true, so the
			// appended column is folded in with the flag true.
			TmpCalc = CalcCRCUsuarioUpTo_12116(dr);
			IncCRC_String(SOLRITRAConvert.ToString(dr["USUARIOFACEBOOK"]), ref TmpCalc);
			return (Int16)TmpCalc;
		}

		[Obsolete("O Método informado será descontinuado. Necessário alinhamento com a Engenharia pois o Masterkey usa.")]
		internal UInt16 CalcCRCUsuarioUpTo_12116(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x3E14;
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODUSUARIO"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["NOME"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["SENHA"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["STATUS"]), ref TmpCalc);
			IncCRC_String(ConvertToDateTimeStr(dr["DATAINICIO"]), ref TmpCalc);
			IncCRC_String(ConvertToDateTimeStr(dr["DATAEXPIRACAO"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODACESSO"]), ref TmpCalc);
			IncCRC_String(ConvertToDateTimeStr(dr["DTAEXPSENHA"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["DIASEXPSENHA"]), ref TmpCalc);
			if (dr.Table.Columns.Contains("ACESSONET"))
				IncCRC_String(SOLRITRAConvert.ToString(dr["ACESSONET"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODUSUARIOREDE"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["DOMINIOREDE"]), ref TmpCalc);

			retirabrancos = true;
			return TmpCalc;
		}

		/// <summary>
		/// Computes the user row control that CheckCRCUsuario compares against CONTROLE. The first
		/// eleven steps match CalcCRCUsuarioUpTo_12116. Three optional columns are then appended in
		/// a fixed order, each only when the row's table contains it.
		/// </summary>
		internal Int16 CalcCRCUsuario(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x3E14;
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODUSUARIO"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["NOME"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["SENHA"]), ref TmpCalc);
			// STATUS and DIASEXPSENHA are fed as integers, while the three date columns go through
			// ConvertToDateTimeStr and are fed as strings.
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["STATUS"]), ref TmpCalc);
			IncCRC_String(ConvertToDateTimeStr(dr["DATAINICIO"]), ref TmpCalc);
			IncCRC_String(ConvertToDateTimeStr(dr["DATAEXPIRACAO"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODACESSO"]), ref TmpCalc);
			IncCRC_String(ConvertToDateTimeStr(dr["DTAEXPSENHA"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["DIASEXPSENHA"]), ref TmpCalc);
			if (dr.Table.Columns.Contains("ACESSONET"))
				IncCRC_String(SOLRITRAConvert.ToString(dr["ACESSONET"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODUSUARIOREDE"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["DOMINIOREDE"]), ref TmpCalc);
			// Each optional column is checked separately. A table that has EMAIL but not the
			// column before it still folds EMAIL, and it does so directly after DOMINIOREDE.
			if (dr.Table.Columns.Contains("USUARIOFACEBOOK"))
				IncCRC_String(SOLRITRAConvert.ToString(dr["USUARIOFACEBOOK"]), ref TmpCalc);
			if (dr.Table.Columns.Contains("EMAIL"))
				IncCRC_String(SOLRITRAConvert.ToString(dr["EMAIL"]), ref TmpCalc);
			if (dr.Table.Columns.Contains("CODEXTERNO"))
				IncCRC_String(SOLRITRAConvert.ToString(dr["CODEXTERNO"]), ref TmpCalc);
			retirabrancos = true;
			return (Int16)TmpCalc;
		}

		/// <summary>
		/// Covers one user's access to a system within a company: company code, system code, user
		/// code and the SUPERVISOR flag as an integer.
		/// </summary>
		internal Int16 CalcCRCUsrPermis(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x39B8;
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["CODCOLIGADA"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODSISTEMA"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODUSUARIO"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["SUPERVISOR"]), ref TmpCalc);

			retirabrancos = true;
			return (Int16)TmpCalc;
		}

		/// <summary>
		/// Covers a system definition. VERSAOMINIMA, NUMLICENCASLIGHT and LICENCESERVERSLOT are
		/// folded only when the table has them, always in this order.
		/// </summary>
		internal Int16 CalcCRCSistema(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0xE286;
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODSISTEMA"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODSISTCOMERCIAL"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["NOMESISTEMA"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["CODCOLIGADAMASTER"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["NUMMAXCOLIGADAS"]), ref TmpCalc);
			if (dr.Table.Columns.Contains("VERSAOMINIMA"))
				IncCRC_String(SOLRITRAConvert.ToString(dr["VERSAOMINIMA"]), ref TmpCalc);
			if (dr.Table.Columns.Contains("NUMLICENCASLIGHT"))
				IncCRC_String(SOLRITRAConvert.ToString(dr["NUMLICENCASLIGHT"]), ref TmpCalc);
			if (dr.Table.Columns.Contains("LICENCESERVERSLOT"))
				IncCRC_String(SOLRITRAConvert.ToString(dr["LICENCESERVERSLOT"]), ref TmpCalc);

			retirabrancos = true;
			return (Int16)TmpCalc;
		}

		/// <summary>
		/// Covers one license row. The four counters and the SENHA value are fed through
		/// IncCRC_LongInt, and the expiry date is fed as a converted string.
		/// </summary>
		internal Int16 CalcCRCLicenca(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x274D;
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["CODCOLIGADA"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODSISTEMA"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["NROSERIE"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["NUMFILIAIS"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["NUMUSUARIOS"]), ref TmpCalc);
			// Each of these values is first converted with ToInt32 and then handed to the LongInt
			// variant. A stored value outside the Int32 range would fail in the conversion before
			// reaching the helper.
			IncCRC_LongInt(SOLRITRAConvert.ToInt32(dr["LIMITE1"]), ref TmpCalc);
			IncCRC_LongInt(SOLRITRAConvert.ToInt32(dr["LIMITE2"]), ref TmpCalc);
			IncCRC_LongInt(SOLRITRAConvert.ToInt32(dr["LIMITE3"]), ref TmpCalc);
			IncCRC_LongInt(SOLRITRAConvert.ToInt32(dr["INSTALADO"]), ref TmpCalc);
			IncCRC_LongInt(SOLRITRAConvert.ToInt32(dr["SENHA"]), ref TmpCalc);
			IncCRC_String(ConvertToDateTimeStr(dr["DATALIMITE"]), ref TmpCalc);
			// NUMLICENCASLIGHT is folded as an integer here but as a string in CalcCRCSistema, so
			// the two tables' controls are not interchangeable.
			if (dr.Table.Columns.Contains("NUMLICENCASLIGHT"))
				IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["NUMLICENCASLIGHT"]), ref TmpCalc);

			retirabrancos = true;
			return (Int16)TmpCalc;
		}

		/// <summary>
		/// Parameter control for the typed parameter object. It always folds the full field list,
		/// without the column-presence or version checks that the DataRow overload applies. Company
		/// name data comes from obj.CompanyCRC, which is loaded on demand.
		/// </summary>
		internal Int16 CalcCRCParams(IGPARAMS_GET obj)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x26A1;
			IncCRC_String(SOLRITRAConvert.ToString(obj.Versaobase), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(obj.Base), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(obj.Unifiedlogon), ref TmpCalc);


			// Loads the first company with a positive code through the ORM adapter and caches it
			// on obj, so later calls with the same object skip the query. The lock hint comes from
			// the dialect rather than the literal used in ComandoColigada.
			if (obj.CompanyCRC == null)
			{
				CompanyCRC company = ((IRMSBaseORMAdapter)_DBS).GetAll<CompanyCRC>("SELECT CODCOLIGADA, NOMEFANTASIA, CGC, NOME FROM GCOLIGADA  " +
					((IRMSBaseORMAdapter)_DBS).Dialect.NoLockStatment +
					"\r\n               WHERE CODCOLIGADA > 0 ORDER BY CODCOLIGADA", null).FirstOrDefault();

				obj.CompanyCRC = company;
			}

			// When no company row exists, CompanyCRC stays null and its three fields are skipped.
			// That null also means the query runs again on the next call.
			if (obj.CompanyCRC != null)
			{
				IncCRC_String(SOLRITRAConvert.ToString(obj.CompanyCRC.NOMEFANTASIA), ref TmpCalc);
				IncCRC_String(SOLRITRAConvert.ToString(obj.CompanyCRC.CGC), ref TmpCalc);
				IncCRC_String(SOLRITRAConvert.ToString(obj.CompanyCRC.NOME), ref TmpCalc);
			}
			// These fields are folded unconditionally. They are the same fields, in the same
			// order, that the DataRow overload folds only when the matching columns exist.
			IncCRC_Integer(SOLRITRAConvert.ToInt32(obj.Maxacessos), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(obj.Maxacessosnet), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(obj.Ldaplogon), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(obj.Ldapinteg), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(obj.Ldappath), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(obj.Ldapgroup), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(obj.Ldapadminusername), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(obj.Ldapadminpassword), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(obj.Ldapremoveuser), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(obj.Usacodusuariorede), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(obj.Licencacorporativa), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(obj.Tenantid), ref TmpCalc);
			
			retirabrancos = true;
			return (Int16)TmpCalc;
		}

		/// <summary>
		/// Convenience overload with no preloaded company table. The company table is queried on
		/// demand when the version check below requires it.
		/// </summary>
		internal Int16 CalcCRCParams(DataRow dr)
		{
			return CalcCRCParams(dr, null);
		}

		/// <summary>
		/// The optional table lets a caller that checks many parameter rows pass GCOLIGADA once
		/// instead of running a query per row.
		/// </summary>
		internal Int16 CalcCRCParams(DataRow dr, DataTable table)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x26A1;
			IncCRC_String(SOLRITRAConvert.ToString(dr["VERSAOBASE"]), ref TmpCalc);
			// Without a BASE column, only VERSAOBASE is folded. All remaining fields, including
			// the company name, are then ignored.
			if (dr.Table.Columns.Contains("BASE"))
			{
				IncCRC_String(SOLRITRAConvert.ToString(dr["BASE"]), ref TmpCalc);
				// Fields from UNIFIEDLOGON onward are folded only when CompareVersions reports
				// VERSAOBASE at or above "3.00" at minor precision. Older parameter rows
				// contribute just VERSAOBASE and BASE.
				if (SOLRITRAVersion.CompareVersions(SOLRITRAConvert.ToString(dr["VERSAOBASE"]), "3.00", SOLRITRAVersion.VersionType.Minor) >= 0)
				{
					IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["UNIFIEDLOGON"]), ref TmpCalc);
					// The query runs only when the caller passed no table. The loaded table is
					// local to this call and is not cached.
					if (table == null)
						table = _DBS.QuerySelect("GCOLIGADA", ComandoColigada);
					// Only the first company row is used. An empty result skips the three company
					// fields rather than failing.
					if (table.Rows.Count > 0)
					{
						DataRow drC = table.Rows[0];
						IncCRC_String(SOLRITRAConvert.ToString(drC["NOMEFANTASIA"]), ref TmpCalc);
						IncCRC_String(SOLRITRAConvert.ToString(drC["CGC"]), ref TmpCalc);
						IncCRC_String(SOLRITRAConvert.ToString(drC["NOME"]), ref TmpCalc);
					}
					// Each later column is guarded separately, so a table holding only some of
					// them folds the present ones in this fixed order.
					if (dr.Table.Columns.Contains("MAXACESSOS"))
						IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["MAXACESSOS"]), ref TmpCalc);
					if (dr.Table.Columns.Contains("MAXACESSOSNET"))
						IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["MAXACESSOSNET"]), ref TmpCalc);
					if (dr.Table.Columns.Contains("LDAPLOGON"))
						IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["LDAPLOGON"]), ref TmpCalc);
					if (dr.Table.Columns.Contains("LDAPINTEG"))
						IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["LDAPINTEG"]), ref TmpCalc);
					if (dr.Table.Columns.Contains("LDAPPATH"))
						IncCRC_String(SOLRITRAConvert.ToString(dr["LDAPPATH"]), ref TmpCalc);
					if (dr.Table.Columns.Contains("LDAPGROUP"))
						IncCRC_String(SOLRITRAConvert.ToString(dr["LDAPGROUP"]), ref TmpCalc);
					if (dr.Table.Columns.Contains("LDAPADMINUSERNAME"))
						IncCRC_String(SOLRITRAConvert.ToString(dr["LDAPADMINUSERNAME"]), ref TmpCalc);
					if (dr.Table.Columns.Contains("LDAPADMINPASSWORD"))
						IncCRC_String(SOLRITRAConvert.ToString(dr["LDAPADMINPASSWORD"]), ref TmpCalc);
					if (dr.Table.Columns.Contains("LDAPREMOVEUSER"))
						IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["LDAPREMOVEUSER"]), ref TmpCalc);
					if (dr.Table.Columns.Contains("USACODUSUARIOREDE"))
						IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["USACODUSUARIOREDE"]), ref TmpCalc);
					if (dr.Table.Columns.Contains("LICENCACORPORATIVA"))
						IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["LICENCACORPORATIVA"]), ref TmpCalc);
					if (dr.Table.Columns.Contains("TENANTID"))
						IncCRC_String(SOLRITRAConvert.ToString(dr["TENANTID"]), ref TmpCalc);
				}
			}
			retirabrancos = true;
			return (Int16)TmpCalc;
		}

		/// <summary>
		/// Computes the license-parameter control stored in CONTROLELIC. Its seed differs from
		/// CalcCRCParams, so the two controls of one parameter record are computed independently.
		/// </summary>
		internal Int16 CalcCRCParamsLicence(IGPARAMS_GET obj)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x26B1;
			IncCRC_String(SOLRITRAConvert.ToString(obj.Versaobase), ref TmpCalc);
			// These two properties are passed to IncCRC_Integer as they are, while the other
			// fields go through SOLRITRAConvert first.
			IncCRC_Integer(obj.Usalicencatotvs, ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(obj.Startpsw), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(obj.Emergencykey), ref TmpCalc);
			IncCRC_Integer(obj.Canusestartpsw, ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(obj.Licenceserveraddress), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(obj.Licenceserverport), ref TmpCalc);
			retirabrancos = true;
			return (Int16)TmpCalc;
		}

		/// <summary>
		/// DataRow form of the license-parameter control. Every column after VERSAOBASE is folded
		/// only if present.
		/// </summary>
		internal Int16 CalcCRCParamsLicence(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x26B1;
			IncCRC_String(SOLRITRAConvert.ToString(dr["VERSAOBASE"]), ref TmpCalc);
			if (dr.Table.Columns.Contains("USALICENCATOTVS"))
				IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["USALICENCATOTVS"]), ref TmpCalc);
			if (dr.Table.Columns.Contains("STARTPSW"))
				IncCRC_String(SOLRITRAConvert.ToString(dr["STARTPSW"]), ref TmpCalc);
			if (dr.Table.Columns.Contains("EMERGENCYKEY"))
				IncCRC_String(SOLRITRAConvert.ToString(dr["EMERGENCYKEY"]), ref TmpCalc);
			if (dr.Table.Columns.Contains("CANUSESTARTPSW"))
				IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["CANUSESTARTPSW"]), ref TmpCalc);
			// LICENCEMIGRATION is folded here when present, but the typed overload never folds it.
			// The two overloads give equal results only for tables without that column.
			if (dr.Table.Columns.Contains("LICENCEMIGRATION"))
				IncCRC_String(SOLRITRAConvert.ToString(dr["LICENCEMIGRATION"]), ref TmpCalc);
			if (dr.Table.Columns.Contains("LICENCESERVERADDRESS"))
				IncCRC_String(SOLRITRAConvert.ToString(dr["LICENCESERVERADDRESS"]), ref TmpCalc);
			if (dr.Table.Columns.Contains("LICENCESERVERPORT"))
				IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["LICENCESERVERPORT"]), ref TmpCalc);

			retirabrancos = true;
			return (Int16)TmpCalc;
		}

		/// <summary>
		/// Covers a profile definition: system code, profile code, name, and STATUS as an integer.
		/// </summary>
		internal Int16 CalcCRCPerfil(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x90D2;
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODSISTEMA"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODPERFIL"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["NOME"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["STATUS"]), ref TmpCalc);

			retirabrancos = true;
			return (Int16)TmpCalc;
		}

		/// <summary>
		/// Covers an access definition. All fields are strings except DONOTABELA, which is folded
		/// as an integer.
		/// </summary>
		internal Int16 CalcCRCAcesso(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x820D;
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODACESSO"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["DESCRICAO"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["DBUSERNAME"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["DBPASSWORD"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["DONOTABELA"]), ref TmpCalc);

			retirabrancos = true;
			return (Int16)TmpCalc;
		}

		/// <summary>
		/// Covers one user-to-profile link. It is used both by CheckCRCUsrPerfil and, through
		/// ComandoGusrPerfil rows, by CheckCRCUsuario.
		/// </summary>
		internal Int16 CalcCRCUsrPerfil(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x10EB;
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["CODCOLIGADA"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODUSUARIO"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODSISTEMA"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODPERFIL"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["INDICE"]), ref TmpCalc);

			retirabrancos = true;
			return (Int16)TmpCalc;
		}

		/// <summary>
		/// Covers one menu permission entry. TAGMENU is fed through IncCRC_LongInt after an Int32
		/// conversion.
		/// </summary>
		internal Int16 CalcCRCAutzMenu(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x943A;
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODSISTEMA"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODPERFIL"]), ref TmpCalc);
			IncCRC_LongInt(SOLRITRAConvert.ToInt32(dr["TAGMENU"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["PERMISSOES"]), ref TmpCalc);
			// The index is folded only when the column exists and holds a value, so a missing
			// column and a DBNull both give the same chain as a row without that field.
			if (dr.Table.Columns.Contains("INDICEPERMISSAO") &&
				dr["INDICEPERMISSAO"] != DBNull.Value)
			{
				IncCRC_LongInt(SOLRITRAConvert.ToInt32(dr["INDICEPERMISSAO"]), ref TmpCalc);
			}

			retirabrancos = true;
			return (Int16)TmpCalc;
		}

		/// <summary>
		/// Covers report permissions. It shares its seed with the content-object methods further
		/// down, but folds a different field set.
		/// </summary>
		internal Int16 CalcCRCRelPermis(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x42C6;
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODSISTEMA"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODPERFIL"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["GRUPORELAT"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["NIVELEMISSAO"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["NIVELALTERACAO"]), ref TmpCalc);

			retirabrancos = true;
			return (Int16)TmpCalc;
		}

		/// <summary>
		/// Computes the control for an import/export item. Items whose NewCRC is not "1" are not
		/// recomputed; their stored Crc is returned, so CheckCRCImpExpObjects always matches them.
		/// </summary>
		internal short CalcCRCImpExpObjects(SOLRITRAImpExpDataItem item, bool utcColumnDate = false)
		{
			if(item.NewCRC != "1")
				return item.Crc;

			UInt16 TmpCalc;

			TmpCalc = 0x16AD;
			IncCRC_String(item.ExportCNPJ, ref TmpCalc);
			// With utcColumnDate true, the export time is converted to UTC before formatting. The
			// same flag is also passed to GetSerializedData, so both the header date and the
			// serialized payload change together.
			if(!utcColumnDate)
				IncCRC_String(ConvertToDateTimeStr(item.ExportDateTime), ref TmpCalc);
			else
				IncCRC_String(ConvertToDateTimeStr(item.ExportDateTime.ToUniversalTime()), ref TmpCalc);
			IncCRC_String(item.ExportNSerie, ref TmpCalc);
			// The flag is folded only when it has a value and that value is true, so null and
			// false give identical results.
			if(item.IsObjectManagement.HasValue && item.IsObjectManagement.Value)
				IncCRC_Integer(SOLRITRAConvert.ToInt32(item.IsObjectManagement), ref TmpCalc);
			IncCRC_String(item.ExportProductVersion, ref TmpCalc);
			IncCRC_String(item.ExportUserName, ref TmpCalc);

			// The serialized payload is folded as one string after all header fields.
			IncCRC_String(item.GetSerializedData(true, utcColumnDate), ref TmpCalc);

			// OriginalKey must be an object array when not null, or the cast throws. Each element
			// is folded in array order, and Convert.ToString turns a null element into an empty
			// string.
			if(item.OriginalKey != null)
			{
				foreach(var key in (object[])item.OriginalKey)
				{
					IncCRC_String(Convert.ToString(key), ref TmpCalc);
				}
			}

			retirabrancos = true;
			return (Int16)TmpCalc;
		}

		/// <summary>
		/// Covers one data-protection classification row. Unlike the other seeds, its seed is
		/// written in decimal.
		/// </summary>
		internal Int16 CalcCRCGDicDataProtection(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 65256;
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["ID"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["CLASSNAME"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["CODSISTEMA"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["TABELA"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["COLUNA"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["CODENQUADRAMENTO"]), ref TmpCalc);
			retirabrancos = true;
			return (Int16)TmpCalc;
		}

		internal Int16 CalcCRCVersionExtract(string fileContent)
		{
			//Sal verde: para conseguir conferir a origem do valor
			UInt16 TmpCalc = 0x16AD;
			// This method neither sets nor resets retirabrancos, so the result uses whatever value
			// the flag was left with by earlier calls.
			IncCRC_String(fileContent, ref TmpCalc);

			return (Int16)TmpCalc;
		}

		internal Int16 CalcCRCOAuthLogins(string providerid, string userid, string codusuario)
		{
			//Sal verde: para conseguir conferir a origem do valor
			UInt16 TmpCalc = 0x16AD;
			// The three parts are joined with "|" into one string. For example, ("p", "u", "c")
			// folds "p|u|c", and a null part becomes an empty segment. Like CalcCRCVersionExtract,
			// this method leaves retirabrancos untouched.
			IncCRC_String(String.Join("|", new[] { providerid, userid, codusuario }), ref TmpCalc);

			return (Int16)TmpCalc;
		}

		/// <summary>
		/// Accepts the timestamp if either flag setting reproduces controle. The int controle is
		/// compared with the Int16 result, so it must hold the signed form; a stored 51115 never
		/// matches, while -14421 can.
		/// </summary>
		internal bool CheckCRCEAI(Int16 typeEAI, DateTime updateDate, int controle)
		{
			Int16 crc = 0;

			// The first attempt must run with the flag false. CalcCRCEAI resets it to true on
			// return, so the second attempt uses true.
			retirabrancos = false;
			crc = CalcCRCEAI(typeEAI, updateDate);
			bool TmpRes = (controle == crc);
			if (!TmpRes)
			{
				retirabrancos = true;
				crc = CalcCRCEAI(typeEAI, updateDate);
				TmpRes = (controle == crc);
			}
			return TmpRes;
		}

		/// <summary>
		/// Only the first row of the table is checked, and an empty table makes Rows[0] throw. All
		/// three stored controls must match in the same pass; a mix across the two passes is
		/// rejected.
		/// </summary>
		internal bool CheckCRCColig(DataTable table)
		{
			Int16 cnt1 = 0;
			Int16 cnt2 = 0;
			Int16 cnt3 = 0;
			bool TmpRes;

			// Reset before the first pass, because any earlier calc left the flag true.
			retirabrancos = false;
			DataRow dr = table.Rows[0];
			CalcCRCColig(dr, ref cnt1, ref cnt2, ref cnt3);
			TmpRes = ((SOLRITRAConvert.ToInt32(dr["CONTROLE1"]) == cnt1) &&
					  (SOLRITRAConvert.ToInt32(dr["CONTROLE2"]) == cnt2) &&
					  (SOLRITRAConvert.ToInt32(dr["CONTROLE3"]) == cnt3));
			if (!TmpRes)
			{
				retirabrancos = true;
				// The ref counters are overwritten by this second computation, so no value carries
				// over from the first pass.
				CalcCRCColig(dr, ref cnt1, ref cnt2, ref cnt3);
				TmpRes = ((SOLRITRAConvert.ToInt32(dr["CONTROLE1"]) == cnt1) &&
						  (SOLRITRAConvert.ToInt32(dr["CONTROLE2"]) == cnt2) &&
						  (SOLRITRAConvert.ToInt32(dr["CONTROLE3"]) == cnt3));
			}
			return TmpRes;
		}

		internal bool CheckCRCUsuario(DataTable table)
		{
			return CheckCRCUsuario(table, null);
		}

		/// <summary>
		/// First checks the user table through CheckCRC. Only if that succeeds are the user's
		/// profile links checked as well. Rows[0] is read before anything else, so the table must
		/// not be empty.
		/// </summary>
		internal bool CheckCRCUsuario(DataTable table, DataTable gUsrPerfil)
		{
			bool TmpRes;

			DataRow dr = table.Rows[0];
			TmpRes = CheckCRC(table, "CONTROLE", CalcCRCUsuario);
			if (TmpRes)
			{
				if (gUsrPerfil == null)
					gUsrPerfil = _DBS.QuerySelect("GUSRPERFIL", ComandoGusrPerfil, (string)dr["CODUSUARIO"]);
				// A user with no profile links keeps the result of the user check, so an empty
				// link table does not cause a failure.
				if (gUsrPerfil.Rows.Count > 0)
					TmpRes = CheckCRC(gUsrPerfil, "CONTROLE", CalcCRCUsrPerfil);
			}
			return TmpRes;
		}

		internal bool CheckCRCUsrPermis(DataTable table)
		{
			return CheckCRC(table, "CONTROLE", CalcCRCUsrPermis);
		}

		internal bool CheckCRCUsrPermis(DataRow row)
		{
			return CheckCRC(row, "CONTROLE", CalcCRCUsrPermis);
		}

		internal bool CheckCRCLicenca(DataTable table)
		{
			return CheckCRC(table, "CONTROLE", CalcCRCLicenca);
		}

		internal bool CheckCRCLicenca(DataRow row)
		{
			return CheckCRC(row, "CONTROLE", CalcCRCLicenca);
		}

		internal bool CheckCRCSistema(DataTable table)
		{
			return CheckCRC(table, "CONTROLE", CalcCRCSistema);
		}

		/// <summary>
		/// The license check runs only when the main control already matched, so a failed CONTROLE
		/// skips CONTROLELIC.
		/// </summary>
		internal bool CheckCRCParams(DataTable table)
		{
			bool res = CheckCRC(table, "CONTROLE", CalcCRCParams);
			res = res && CheckCRC(table, "CONTROLELIC", CalcCRCParamsLicence);

			return res;
		}

		internal bool CheckCRCParams(IGPARAMS_GET obj)
		{
			bool res = CheckCRC(obj, obj.Controle, CalcCRCParams);
			// Here the non-short-circuit operator runs the license check even after a failed main
			// check. The combined result is still true only if both match.
			res = res & CheckCRC(obj, obj.Controlelic, CalcCRCParamsLicence);

			return res;
		}

		internal bool CheckCRCParamsLicence(DataTable table)
		{
			return CheckCRC(table, "CONTROLELIC", CalcCRCParamsLicence);
		}

		/// <summary>
		/// Checks only CONTROLELIC for the typed object, without touching CompanyCRC or the main
		/// control.
		/// </summary>
		internal bool CheckCRCParamsLicence(IGPARAMS_GET obj)
		{
			return CheckCRC(obj, obj.Controlelic, CalcCRCParamsLicence);
		}

		internal bool CheckCRCPerfil(DataTable table)
		{
			return CheckCRC(table, "CONTROLE", CalcCRCPerfil);
		}

		internal bool CheckCRCGDicDataProtection(DataTable table)
		{
			return CheckCRC(table, "CONTROLE", CalcCRCGDicDataProtection);
		}

		internal bool CheckCRCAcesso(DataTable table)
		{
			return CheckCRC(table, "CONTROLE", CalcCRCAcesso);
		}

		internal bool CheckCRCUsrPerfil(DataTable table)
		{
			return CheckCRC(table, "CONTROLE", CalcCRCUsrPerfil);
		}

		internal bool CheckCRCUsrPerfil(DataRow row)
		{
			return CheckCRC(row, "CONTROLE", CalcCRCUsrPerfil);
		}

		internal bool CheckCRCAutzMenu(DataTable table)
		{
			return CheckCRC(table, "CONTROLE", CalcCRCAutzMenu);
		}

		internal bool CheckCRCAutzMenu(DataRow row)
		{
			return CheckCRC(row, "CONTROLE", CalcCRCAutzMenu);
		}

		internal bool CheckCRCRelPermis(DataTable table)
		{
			return CheckCRC(table, "CONTROLE", CalcCRCRelPermis);
		}

		/// <summary>
		/// Tries the local-time form first and then the UTC form, accepting either. For items not
		/// flagged with NewCRC "1", both calls return the stored Crc and the first comparison
		/// succeeds.
		/// </summary>
		internal bool CheckCRCImpExpObjects(SOLRITRAImpExpDataItem item)
		{
			if(this.CalcCRCImpExpObjects(item, false) == item.Crc)
				return true;

			if(this.CalcCRCImpExpObjects(item, true) == item.Crc)
				return true;

			return false;
		}

		/// <summary>
		/// Direct comparison with no retry under the other retirabrancos setting.
		/// </summary>
		internal bool CheckCRCVersionExtract(string fileContent, Int16 crc)
		{
			return CalcCRCVersionExtract(fileContent) == crc;
		}

		internal bool CheckCRCOAuthLogins(string providerid, string userid, string codusuario, Int16 crc)
		{
			return CalcCRCOAuthLogins(providerid,  userid,  codusuario) == crc;
		}

		#region CRC RSS

		/// <summary>
		/// RSS channel control over title, description, URL, GUID and version. It shares the seed
		/// used by the other content-object methods below, so only the field list distinguishes
		/// them.
		/// </summary>
		internal Int16 CalcCRCCanalRSS(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x42C6;
			IncCRC_String(SOLRITRAConvert.ToString(dr["TITULO"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["DESCRICAO"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["URL"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["GUID"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["VERSAO"]), ref TmpCalc);

			retirabrancos = true;
			return (Int16)TmpCalc;

		}

		/// <summary>
		/// Compares the result with the row's CONTROLE column through the inherited CheckCRC.
		/// </summary>
		internal bool CheckCRCCanalRSS(DataRow row)
		{
			return CheckCRC(row, "CONTROLE", CalcCRCCanalRSS);
		}

		#endregion

		#region CRC SqlCons

		internal Int16 CalcCRCConsSql(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x42C6;
			IncCRC_String(SOLRITRAConvert.ToString(dr["TITULO"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["SENTENCA"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["GUID"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["VERSAO"]), ref TmpCalc);

			retirabrancos = true;
			return (Int16)TmpCalc;

		}

		internal bool CheckCRCConsSql(DataRow row)
		{
			return CheckCRC(row, "CONTROLE", CalcCRCConsSql);
		}

		#endregion

		#region CRC Copia Coligada Template

		/// <summary>
		/// Covers a company-copy template with description, the BUSCARCLOUD value folded as a
		/// string, and the version.
		/// </summary>
		internal Int16 CalcCRCCopiaColigadaTemplate(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x42C6;
			IncCRC_String(SOLRITRAConvert.ToString(dr["DESCRICAO"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["BUSCARCLOUD"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["VERSAO"]), ref TmpCalc);

			retirabrancos = true;
			return (Int16)TmpCalc;

		}

		internal bool CheckCRCCopiaColigadaTemplate(DataRow row)
		{
			return CheckCRC(row, "CONTROLE", CalcCRCCopiaColigadaTemplate);
		}

		#endregion

		#region CRC Grafico

		/// <summary>
		/// Chart control. The category and data-source ids are folded as integers and their
		/// parameters as a string, between the name fields and GUID/VERSAO.
		/// </summary>
		internal Int16 CalcCRCGrafico(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x42C6;
			IncCRC_String(SOLRITRAConvert.ToString(dr["NOME"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["DESCRICAO"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["IDCATEGORIA"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["IDFONTEDADOS"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["PARAMSFONTEDADOS"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["GUID"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["VERSAO"]), ref TmpCalc);

			retirabrancos = true;
			return (Int16)TmpCalc;

		}

		internal bool CheckCRCGrafico(DataRow row)
		{
			return CheckCRC(row, "CONTROLE", CalcCRCGrafico);
		}

		#endregion

		#region CRC Planilha

		/// <summary>
		/// Spreadsheet control. The parent id is folded as an integer between the name and the
		/// GUID.
		/// </summary>
		internal Int16 CalcCRCPlanilha(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x42C6;
			IncCRC_String(SOLRITRAConvert.ToString(dr["PLANNOME"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["IDPLANPAI"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["GUID"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["VERSAO"]), ref TmpCalc);

			retirabrancos = true;
			return (Int16)TmpCalc;

		}

		internal bool CheckCRCPlanilha(DataRow row)
		{
			return CheckCRC(row, "CONTROLE", CalcCRCPlanilha);
		}

		#endregion

		#region CRC Report

		internal Int16 CalcCRCReport(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x42C6;
			IncCRC_String(SOLRITRAConvert.ToString(dr["DESCRICAO"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["GUID"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["VERSAO"]), ref TmpCalc);

			retirabrancos = true;
			return (Int16)TmpCalc;

		}

		internal bool CheckCRCReport(DataRow row)
		{
			return CheckCRC(row, "CONTROLE", CalcCRCReport);
		}

		#endregion

		#region CRC Cubo
		/// <summary>
		/// Cube control. It follows the chart layout but uses IDPAI in place of the category and
		/// IDUNICO in place of GUID.
		/// </summary>
		internal Int16 CalcCRCCubo(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x42C6;
			IncCRC_String(SOLRITRAConvert.ToString(dr["NOME"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["DESCRICAO"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["IDPAI"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["IDFONTEDADOS"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["PARAMSFONTEDADOS"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["IDUNICO"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["VERSAO"]), ref TmpCalc);

			retirabrancos = true;
			return (Int16)TmpCalc;

		}

		internal bool CheckCRCCubo(DataRow row)
		{
			return CheckCRC(row, "CONTROLE", CalcCRCCubo);
		}

		#endregion

		#region CRC TRM_REPORTS_RESOURCES
		/// <summary>
		/// Builds the report-resource control from loose values instead of a row. The caller must
		/// pass them in this parameter order, and companyCode is the only one folded as an integer.
		/// </summary>
		internal Int16 CalcCRCTReportsResource(string version, string managemetObjId, string code, int companyCode, string applicationCode, string resourceId, string createdBy)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x42C6;
			IncCRC_String(version, ref TmpCalc);
			IncCRC_String(managemetObjId, ref TmpCalc);
			IncCRC_String(code, ref TmpCalc);
			IncCRC_Integer(companyCode, ref TmpCalc);
			IncCRC_String(applicationCode, ref TmpCalc);
			IncCRC_String(resourceId, ref TmpCalc);
			IncCRC_String(createdBy, ref TmpCalc);

			retirabrancos = true;
			return (Int16)TmpCalc;
		}

		/// <summary>
		/// Recomputes with the current retirabrancos setting and compares with the supplied value,
		/// with no second attempt.
		/// </summary>
		internal bool CheckCRCTReportResource(string version, string managemetObjId, string code, int companyCode, string applicationCode, string resourceId, string createdBy, Int16 crc)
		{
			Int16 calculatedValue = CalcCRCTReportsResource(version, managemetObjId, code, companyCode, applicationCode, resourceId, createdBy);
			return calculatedValue == crc;
		}

		#endregion

		#region CRC Cenario

		internal Int16 CalcCRCCenario(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x42C6;
			IncCRC_String(SOLRITRAConvert.ToString(dr["NOME"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["GUID"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["VERSAO"]), ref TmpCalc);

			retirabrancos = true;
			return (Int16)TmpCalc;

		}

		internal bool CheckCRCCenario(DataRow row)
		{
			return CheckCRC(row, "CONTROLE", CalcCRCCenario);
		}

		#endregion

		#region CRC Workflow

		/// <summary>
		/// Workflow control. It folds IDINTERNO as a string where the other content methods fold
		/// GUID.
		/// </summary>
		internal Int16 CalcCRCWorkflow(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x42C6;
			IncCRC_String(SOLRITRAConvert.ToString(dr["NOME"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["DESCRICAO"]), ref TmpCalc);
			IncCRC_Integer(SOLRITRAConvert.ToInt32(dr["IDPAI"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["IDINTERNO"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["VERSAO"]), ref TmpCalc);

			retirabrancos = true;
			return (Int16)TmpCalc;

		}

		internal bool CheckCRCWorkflow(DataRow row)
		{
			return CheckCRC(row, "CONTROLE", CalcCRCWorkflow);
		}

		#endregion

		#region CRC BalancedScoreCard

		internal Int16 CalcCRCBalancedScoreCard(DataRow dr)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x42C6;
			IncCRC_String(SOLRITRAConvert.ToString(dr["NOME"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["DESCRICAO"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["GUID"]), ref TmpCalc);
			IncCRC_String(SOLRITRAConvert.ToString(dr["VERSAO"]), ref TmpCalc);

			retirabrancos = true;
			return (Int16)TmpCalc;

		}

		internal bool CheckCRCBalancedScoreCard(DataRow row)
		{
			return CheckCRC(row, "CONTROLE", CalcCRCBalancedScoreCard);
		}

		#endregion

		#region CRC MetaData

		/// <summary>
		/// Each metadata calc delegates to the inherited CalcCRCForStrAndIntFields with a column
		/// list that always begins with CODIGO and ends with LAYER. The listed order is the folding
		/// order, so it must not be rearranged without recomputing stored values.
		/// </summary>
		internal short CalcCRCMdProjeto(DataRow row)
		{
			return CalcCRCForStrAndIntFields(row, "CODIGO",
												"CODAPRESENTACAO",
												"ATIVO",
												"VERSAO",
												"ROTULO",
												"IDSEGURANCA",
												"USUARIO",
												"MODULO",
												"LAYER");
		}

		internal bool CheckCRCMdProjeto(DataRow row)
		{
			// Metadata checks read the stored value from the CRC column instead of CONTROLE.
			return CheckCRC(row, "CRC", CalcCRCMdProjeto);
		}

		internal short CalcCRCMdProjetoBuild(DataRow row)
		{
			return CalcCRCForStrAndIntFields(row, "CODIGO",
												"IDBUILD",
												"LAYER");
		}

		internal bool CheckCRCMdProjetoBuild(DataRow row)
		{
			return CheckCRC(row, "CRC", CalcCRCMdProjetoBuild);
		}

		internal short CalcCRCMdProjetoMenu(DataRow row)
		{
			return CalcCRCForStrAndIntFields(row, "CODIGO",
												"MODULO",
												"NOMECLASSE",
												"MENUPAI",
												"CODPROJETO",
												"LAYER");
		}

		internal bool CheckCRCMdProjetoMenu(DataRow row)
		{
			return CheckCRC(row, "CRC", CalcCRCMdProjetoMenu);
		}

		internal short CalcCRCMdApresentacao(DataRow row)
		{
			return CalcCRCForStrAndIntFields(row, "CODIGO",
												"CODNEGOCIO",
												"NOME",
												"ROTULO",
												"USUARIO",
												"MODULO",
												"DATASERVEREXTERNO",
												"LAYER");
		}

		internal bool CheckCRCMdApresentacao(DataRow row)
		{
			return CheckCRC(row, "CRC", CalcCRCMdApresentacao);
		}

		internal short CalcCRCMdApresentacaoActions(DataRow row)
		{
			return CalcCRCForStrAndIntFields(row, "CODIGO",
												"CODAPRESENTACAO",
												"NOMEACTION",
												"CHAVEACTION",
												"ORDEM",
												"TIPO",
												"LAYER");
		}

		internal bool CheckCRCMdApresentacaoActions(DataRow row)
		{
			return CheckCRC(row, "CRC", CalcCRCMdApresentacaoActions);
		}

		internal short CalcCRCMdNegocio(DataRow row)
		{
			return CalcCRCForStrAndIntFields(row, "CODIGO",
												"NOME",
												"ROTULO",
												"USUARIO",
												"MODULO",
												"DATASERVEREXTERNO",
												"SERVERACTIONNAME",
												"LAYER");
		}

		internal bool CheckCRCMdNegocio(DataRow row)
		{
			return CheckCRC(row, "CRC", CalcCRCMdNegocio);
		}

		internal short CalcCRCMdNegocioApresentacao(DataRow row)
		{
			return CalcCRCForStrAndIntFields(row, "CODIGO",
												"CODNEGOCIOTABELA",
												"CODAPRESENTACAO",
												"NUMCOLUNAS",
												"EXIBIRINFOCONTROLE",
												"LAYER");
		}

		internal bool CheckCRCMdNegocioApresentacao(DataRow row)
		{
			return CheckCRC(row, "CRC", CalcCRCMdNegocioApresentacao);
		}

		internal short CalcCRCMdNegocioTabela(DataRow row)
		{
			return CalcCRCForStrAndIntFields(row, "CODIGO",
												"CODNEGOCIO",
												"CODTABELA",
												"LAYER");
		}

		internal bool CheckCRCMdNegocioTabela(DataRow row)
		{
			return CheckCRC(row, "CRC", CalcCRCMdNegocioTabela);
		}

		/// <summary>
		/// The longest metadata lists, for controls here and for attributes further down, cover
		/// layout and validation columns. Adding a column to a list changes every control computed
		/// from it.
		/// </summary>
		internal short CalcCRCMdControle(DataRow row)
		{
			return CalcCRCForStrAndIntFields(row, "CODIGO",
												"CODNEGOCIOAPRESENTACAO",
												"CODATRIBUTO",
												"ROTULO",
												"CLASSE",
												"MASCARA",
												"VALORPADRAO",
												"POSICAO",
												"CODCONTROLEPAI",
												"CODNEGOCIOTABELA",
												"ORIENTACAOROTULO",
												"NUMCOLUNAS",
												"LAYER");
		}

		internal bool CheckCRCMdControle(DataRow row)
		{
			return CheckCRC(row, "CRC", CalcCRCMdControle);
		}

		internal short CalcCRCMdControleEvento(DataRow row)
		{
			return CalcCRCForStrAndIntFields(row, "CODIGO",
												"CODCONTROLE",
												"EVENTO",
												"CODCOLIGADAWORKFLOW",
												"IDWORKFLOW",
												"LAYER");
		}

		internal bool CheckCRCMdControleEvento(DataRow row)
		{
			return CheckCRC(row, "CRC", CalcCRCMdControleEvento);
		}

		internal short CalcCRCMdControleItems(DataRow row)
		{
			return CalcCRCForStrAndIntFields(row, "CODIGO",
												"CODCONTROLE",
												"DESCRICAO",
												"VALOR",
												"LAYER");
		}

		internal bool CheckCRCMdControleItems(DataRow row)
		{
			return CheckCRC(row, "CRC", CalcCRCMdControleItems);
		}

		internal short CalcCRCMdTabela(DataRow row)
		{
			return CalcCRCForStrAndIntFields(row, "CODIGO",
												"NOME",
												"ROTULO",
												"USUARIO",
												"MODULO",
												"DATASERVEREXTERNO",
												"LAYER");
		}

		internal bool CheckCRCMdTabela(DataRow row)
		{
			return CheckCRC(row, "CRC", CalcCRCMdTabela);
		}

		internal short CalcCRCMdAtributo(DataRow row)
		{
			return CalcCRCForStrAndIntFields(row, "CODIGO",
												"CODTABELA",
												"CODNEGOCIOTABELA",
												"NOME",
												"CODTIPO",
												"TAMANHO",
												"CHAVEPRIMARIA",
												"AUTOINCREMENTO",
												"VISIVELVISAO",
												"VISIVELEDICAO",
												"SOMENTELEITURA",
												"OBRIGATORIO",
												"DESCRICAOLKP",
												"MASCARA",
												"VALORPADRAO",
												"ESCALA",
												"POSICAO",
												"LAYER");
		}

		internal bool CheckCRCMdAtributo(DataRow row)
		{
			return CheckCRC(row, "CRC", CalcCRCMdAtributo);
		}

		internal short CalcCRCMdConstraint(DataRow row)
		{
			return CalcCRCForStrAndIntFields(row, "CODIGO",
												"NOME",
												"CODTABELA",
												"CODNEGOCIOTABELA",
												"CODREFERENCIADO",
												"TIPO",
												"CONDICAOCHECK",
												"ACCEPTREJECTRULE",
												"UPDATERULE",
												"DELETERULE",
												"LAYER");
		}

		internal bool CheckCRCMdConstraint(DataRow row)
		{
			return CheckCRC(row, "CRC", CalcCRCMdConstraint);
		}

		internal short CalcCRCMdConstraintColumns(DataRow row)
		{
			return CalcCRCForStrAndIntFields(row, "CODIGO",
												"CODCONSTRAINT",
												"CODATRIBUTO",
												"CODATRIBUTOREF",
												"LAYER");
		}

		internal bool CheckCRCMdConstraintColumns(DataRow row)
		{
			return CheckCRC(row, "CRC", CalcCRCMdConstraintColumns);
		}

		internal short CalcCRCMdIndice(DataRow row)
		{
			return CalcCRCForStrAndIntFields(row, "CODIGO",
												"CODTABELA",
												"CODNEGOCIOTABELA",
												"NOME",
												"TIPO",
												"LAYER");
		}

		internal bool CheckCRCMdIndice(DataRow row)
		{
			return CheckCRC(row, "CRC", CalcCRCMdIndice);
		}

		internal short CalcCRCMdIndiceColumns(DataRow row)
		{
			return CalcCRCForStrAndIntFields(row, "CODIGO",
												"CODINDICE",
												"CODATRIBUTO",
												"CLASSIFICACAO",
												"LAYER");
		}

		internal bool CheckCRCMdIndiceColumns(DataRow row)
		{
			return CheckCRC(row, "CRC", CalcCRCMdIndiceColumns);
		}
		#endregion

		#region CRC SmartLink

		/// <summary>
		/// Folds each string in list order from its own seed. An empty list returns the seed
		/// itself, 0x5E25 (24101), which fits in Int16 unchanged. A null list makes the foreach
		/// throw.
		/// </summary>
		internal Int16 CalcCRCSmartlink(List<string> values)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x5E25;

			foreach (var value in values)
			{
				IncCRC_String(value, ref TmpCalc);
			}

			retirabrancos = true;
			return (Int16)TmpCalc;
		}

		internal bool CheckCRCSmartlink(List<string> fieldsValue, Int16 CRC)
		{
			return CalcCRCSmartlink(fieldsValue) == CRC;
		}

		#endregion

		#region CRC SmartX
		/// <summary>
		/// Same folding as CalcCRCSmartlink but with a different seed and any enumerable. An empty
		/// sequence yields 0x5A35 (23093). A lazily evaluated sequence is enumerated once per call.
		/// </summary>
		internal Int16 CalcCRCSmartX(IEnumerable<string> values)
		{
			UInt16 TmpCalc;

			TmpCalc = 0x5A35;

			foreach (var value in values)
			{
				IncCRC_String(value, ref TmpCalc);
			}

			retirabrancos = true;
			return (Int16)TmpCalc;
		}

		/// <summary>
		/// Direct comparison after one computation under the current retirabrancos setting.
		/// </summary>
		internal bool CheckCRCSmartX(IEnumerable<string> fieldsValue, Int16 CRC)
		{
			return (CalcCRCSmartX(fieldsValue) == CRC);
		}

		#endregion
	}
}
