/*
 * Checks stored checksums against values that SOLRITRACrcSecurity recomputes. One method checks
 * the general and licence parameters held in the GParams module's cache, and the other checks a
 * single menu authorization row. Both call InitServer first and bind the CRC helper to DBS.
 */
using System.Data;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Server.Properties;


namespace GARMEREL.Lib.Server.CrcBase
{
  [SOLRITRAServerInfoAttribute]
  public class SOLRITRACheckCRCWin32Server : SOLRITRAServer, IRMSCheckCRCWin32Server
  {
    public bool CheckCRCParamsAndLicence()
    {
      // The parameterless overload always asks for the database version check.
      return CheckCRCParamsAndLicence(true);
    }

    public bool CheckCRCParamsAndLicence(bool checkVersion)
    {
      this.InitServer();

      // When requested, the version check runs before any checksum work.
      if (checkVersion)
        SOLRITRALogin.CheckDbVersion(DBS);

      using (IGParamsModule gParams = this.CreateModule<IGParamsModule>("GParamsModule"))
      {
        SOLRITRACrcSecurity crc = new SOLRITRACrcSecurity();
        crc.SetDbServices(DBS);

        // The && short-circuits, so the licence checksum is not evaluated once the parameter
        // checksum fails.
        return
          (crc.CheckCRCParams(gParams.CachedGParams)) &&
          (crc.CheckCRCParamsLicence(gParams.CachedGParams));
      }
    }

    public bool CheckCRCAutzMenu(string tagMenu, string codPerfil, string codSistema)
    {
      this.InitServer();

      using (System.Data.DataTable dtAutzMenu = DBS.QuerySelectWithKey("GAUTZMENU", "SELECT * FROM GAUTZMENU (NOLOCK) WHERE CODPERFIL = :CODPERFIL AND CODSISTEMA = :CODSISTEMA AND TAGMENU = :TAGMENU", codPerfil, codSistema, tagMenu))
      {
        SOLRITRACrcSecurity crc = new SOLRITRACrcSecurity();
        crc.SetDbServices(DBS);
        // Only the first row returned is checked.
        if (dtAutzMenu.Rows.Count > 0)
          return crc.CheckCRCAutzMenu(dtAutzMenu.Rows[0]);

        return true; //Caso não exista reg. para a autorização no BD, não necessita verificar CRC.

      }
    }
  }
}
