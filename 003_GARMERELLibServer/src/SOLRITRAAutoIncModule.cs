/*
 * Gets an auto-increment value by opening an auto-increment object over DBS from the fluent
 * factory and asking it for a new value. The object is disposed after each call.
 */
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Interfaces.Server;

namespace GARMEREL.Lib.Server
{
  public class SOLRITRAAutoIncModule : SOLRITRAModule, IRMSAutoIncModule
  {
    public int GetAutoIncValue(string codSistema, int codColigada, string codAutoInc, bool newValue = true)
    {
      using (IRMSAutoInc solritraAutoInc = SOLRITRAFluentFactory.Current.SOLRITRAAutoInc(DBS))
      {
        return solritraAutoInc.GetNewValue(codSistema, codColigada, codAutoInc, null, null);
      }
    }

  }
}
