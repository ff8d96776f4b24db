/*
 * Returns an auto-increment value, either by reading the stored current value directly or by
 * asking a disposable auto-increment object, built on the same DBS, to produce a new one.
 */
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Interfaces.Server;

namespace GARMEREL.Lib.Server
{
  public class SOLRITRAAutoIncModule : SOLRITRAModule, IRMSAutoIncModule
  {
    public int GetAutoIncValue(string codSistema, int codColigada, string codAutoInc, bool newValue = true)
    {
      // With newValue false, the stored value is only read and not advanced; the system and code
      // are uppercased for this query.
      if (!newValue)
        return SOLRITRAConvert.ToInt32(DBS.QueryValue(0, "SELECT VALAUTOINC FROM GAUTOINC WHERE CODCOLIGADA = :CODCOLIGADA AND CODSISTEMA = :CODSISTEMA AND CODAUTOINC = :CODAUTOINC",
          codColigada, codSistema.ToUpper(), codAutoInc.ToUpper()));
      using (IRMSAutoInc solritraAutoInc = SOLRITRAFluentFactory.Current.SOLRITRAAutoInc(DBS))
      {
        // Here the codes go through unchanged, not uppercased.
        return solritraAutoInc.GetNewValue(codSistema, codColigada, codAutoInc, null, null);
      }
    }

  }
}
