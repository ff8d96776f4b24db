/*
 * Recomputes the stored checksum columns of the security tables and writes them back, and records
 * a version string. Each public method calls InitServer first, then builds a SOLRITRACrcSecurity
 * bound to the same DBS. Its per-row CRC functions are handed to private helpers that select a
 * whole table, fill the checksum column of every row and persist the table. CalcCRCFull works
 * through the tables in a fixed order and finishes by asking the GParams module to refresh its own
 * CRC. GravaVersao writes the version columns first and recomputes checksums afterwards.
 */
using System;
using System.Data;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Server.Properties;


namespace GARMEREL.Lib.Server.CrcBase
{
  [SOLRITRAServerInfoAttribute]
  public class SOLRITRACalcCRCWin32Server : GARMEREL.Lib.Server.SOLRITRAServer, IRMSCalcCRCWin32Server
  {
    public void CalcCRCFull()
    {
      this.InitServer();

      SOLRITRACrcSecurity crc = new SOLRITRACrcSecurity();
      // The CRC object receives the DBS initialised above; SetDbServices only stores the
      // reference.
      crc.SetDbServices(DBS);

      // GCOLIGADA has its own helper because its checksum fills three columns rather than the
      // single CONTROLE column.
      DoForEachCrcColig(crc);
      DoForEachCrc("GACESSO", crc.CalcCRCAcesso);
      DoForEachCrc("GPERMIS", crc.CalcCRCUsrPermis);
      DoForEachCrc("GSISTEMA", crc.CalcCRCSistema);      
      DoForEachCrc("GLICENCA", crc.CalcCRCLicenca);
      DoForEachCrc("GUSUARIO", crc.CalcCRCUsuario);
      DoForEachCrc("GPERFIL", crc.CalcCRCPerfil);
      DoForEachCrc("GUSRPERFIL", crc.CalcCRCUsrPerfil);
      // GAUTZMENU is written row by row with a keyed UPDATE instead of a whole-table QueryUpdate.
      DoForEachCrcAutzMenu(crc);

      // The module is disposed by the using block right after UpdateCRC returns.
      using (IGParamsCRCManagement gParams = this.CreateModule<IGParamsCRCManagement>("GParamsModule"))
      {
        gParams.UpdateCRC();
      }
    }

    public string CalcCRCParamsLicence()
    {
      this.InitServer();

      using (IGParamsModule gParams = this.CreateModule<IGParamsModule>("GParamsModule"))
      {
        SOLRITRACrcSecurity crc = new SOLRITRACrcSecurity();
        crc.SetDbServices(DBS);

        // The short checksum is returned to the caller as a string.
        return SOLRITRAConvert.ToString(crc.CalcCRCParamsLicence(gParams.CachedGParams));
      }
    }

    public void GravaVersao(string codVersao)
    {
      this.InitServer();
      SOLRITRACrcSecurity crc = new SOLRITRACrcSecurity();
      crc.SetDbServices(DBS);

      //Atualizar Versão do GPARAMS
      DBS.QueryExec("UPDATE GPARAMS SET VERSAOBASE = :1, RECMODIFIEDBY = :2, RECMODIFIEDON = $DATE",
                    codVersao,
                    "SYSTEM");

      // This runs after the GPARAMS UPDATE, the same order used for GSISTEMA below.
      using (IGParamsCRCManagement gParams = this.CreateModule<IGParamsCRCManagement>("GParamsModule"))
      {
        gParams.UpdateCRC();
      }

      //Atualizar Versão dos Produtos.
      using (DBS.QuerySelect("GSISTEMA", "SELECT * FROM GSISTEMA (NOLOCK)"))
      {
        // The UPDATE has no WHERE clause, so every GSISTEMA row gets the same VERSAOMINIMA.
        DBS.QueryExec("UPDATE GSISTEMA SET VERSAOMINIMA = :1, RECMODIFIEDBY = :2, RECMODIFIEDON = $DATE",
                      codVersao,
                      "SYSTEM");

        // DoForEachCrc runs its own SELECT, so the checksums are computed from the rows as they
        // are after the UPDATE.
        DoForEachCrc("GSISTEMA", crc.CalcCRCSistema);
      }
    }

    /// <summary>
    /// Reads every row of tableName, stores the delegate's result in CONTROLE, and sends all
    /// changes back in a single QueryUpdate; an empty table still reaches QueryUpdate with nothing
    /// to write.
    /// </summary>
    private void DoForEachCrc(string tableName, Func<DataRow, short> calcCRCFunction)
    {
      using (DataTable table = DBS.QuerySelect(tableName, string.Format("SELECT * FROM {0} (NOLOCK)", tableName)))
      {
        foreach (DataRow row in table.Rows) { row["CONTROLE"] = calcCRCFunction(row); }
        DBS.QueryUpdate(table);
      }
    }

    private void DoForEachCrcColig(SOLRITRACrcSecurity crc)
    {
      // The three values are passed by ref, and each row's call overwrites them before they are
      // copied into that row.
      short control1 = 0;
      short control2 = 0;
      short control3 = 0;

      using (DataTable table = DBS.QuerySelect("GCOLIGADA", "SELECT * FROM GCOLIGADA (NOLOCK)"))
      {
        foreach (DataRow row in table.Rows)
        {
          crc.CalcCRCColig(row, ref control1, ref control2, ref control3);
          row["CONTROLE1"] = control1;
          row["CONTROLE2"] = control2;
          row["CONTROLE3"] = control3;
        }
        DBS.QueryUpdate(table);
      }
    }

    private void DoForEachCrcAutzMenu(SOLRITRACrcSecurity crc)
    {
      using (DataTable table = DBS.QuerySelect("GAUTZMENU", "SELECT * FROM GAUTZMENU (NOLOCK)"))
      {
        foreach (DataRow row in table.Rows)
        {
          short control = crc.CalcCRCAutzMenu(row);
          // Values are supplied in the order the placeholders appear: modifier, CRC, then the
          // three key columns that identify the row.
          DBS.QueryExec(@"UPDATE GAUTZMENU SET RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE, CONTROLE = :CONTROLE 
                         WHERE CODPERFIL = :CODPERFIL AND CODSISTEMA = :CODSISTEMA AND TAGMENU = :TAGMENU",
                          "SYSTEM",
                          control,
                          row["CODPERFIL"].ToString(),
                          row["CODSISTEMA"].ToString(),
                          row["TAGMENU"].ToString());

        }
      }
    }
  }
}
