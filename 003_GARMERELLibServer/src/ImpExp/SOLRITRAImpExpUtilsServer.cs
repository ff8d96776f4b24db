/*
 * Import/export helpers on the server side. They list company, system and user codes, and compute
 * or verify checksums on trees of data items through SOLRITRACrcSecurity. They also forward user
 * registration and password reminder requests to the marketplace web service, whose URL comes from
 * the Resourcews parameter when it is set. Any non-empty reply from the service is treated as an
 * error message and raised.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.ImpExp;
using GARMEREL.Lib.Server.CrcBase;
using GARMEREL.Lib.Server.Properties;


namespace GARMEREL.Lib.Server.ImpExp
{

  [SOLRITRAServerInfoAttribute]
  public class SOLRITRAImpExpUtilsServer : GARMEREL.Lib.Server.SOLRITRAServer, IRMSImpExpUtilsServer
  {
    public List<short> GetColigadas()
    {      
      this.InitServer();

      // Code 0 is excluded. Conversion to Int16 throws OverflowException for codes outside the
      // short range.
      DataTable table = DBS.QuerySelect("GCOLIGADA", @"
        SELECT CODCOLIGADA
        FROM GCOLIGADA (NOLOCK)
        WHERE CODCOLIGADA <> 0");

      List<short> colColigadas = new List<short>();
      foreach (DataRow row in table.Rows)      
        colColigadas.Add(Convert.ToInt16(row["CODCOLIGADA"]));      

      return colColigadas;
    }

    public List<string> GetSistemas()
    {      
      this.InitServer();
      DataTable table = DBS.QuerySelect("GSISTEMA", "SELECT CODSISTEMA FROM GSISTEMA (NOLOCK)");

      List<string> colSistemas = new List<string>();
      foreach (DataRow row in table.Rows)      
        colSistemas.Add(Convert.ToString(row["CODSISTEMA"]));            

      return colSistemas;
    }
    
    public List<string> GetUsuarios()
    {      
      this.InitServer();
      DataTable table = DBS.QuerySelect("GUSUARIO", " SELECT CODUSUARIO FROM GUSUARIO (NOLOCK)");

      List<string> colUsuarios = new List<string>();
      foreach (DataRow row in table.Rows)      
        colUsuarios.Add(Convert.ToString(row["CODUSUARIO"]));            

      return colUsuarios;
    }


    /// <summary>
    /// Each call runs InitServer and builds its own CRC helper.
    /// </summary>
    public Int16 CalcCRCImpExpObjects(SOLRITRAImpExpDataItem item)
    {
      this.InitServer();
      SOLRITRACrcSecurity crc = new SOLRITRACrcSecurity();
      return crc.CalcCRCImpExpObjects(item, true);
    }

    /// <summary>
    /// Depth-first: every item receives its checksum before its dependences do, and the recursion
    /// covers every level.
    /// </summary>
    public void CalcCRCImpExpObjectsList(List<SOLRITRAImpExpDataItem> itens)
    {      
      foreach (SOLRITRAImpExpDataItem item in itens)
      {
        item.Crc = CalcCRCImpExpObjects(item);
        CalcCRCImpExpObjectsList(item.DependenceItens);
      }
    }

    /// <summary>
    /// Checks each item and its direct dependences only, and throws at the first mismatch; deeper
    /// levels are not visited here.
    /// </summary>
    public void CheckCRCImpExpObjectsList(List<SOLRITRAImpExpDataItem> itens)
    {      
      foreach (SOLRITRAImpExpDataItem item in itens)
      {
        if (!CheckCRCImpExpObjects(item))
          SOLRITRAException.Throw(Resources.SLibValidImpExpCRCInvalido);

        foreach (SOLRITRAImpExpDataItem depItem in item.DependenceItens)
        {
          if (!CheckCRCImpExpObjects(depItem))
            SOLRITRAException.Throw(Resources.SLibValidImpExpCRCInvalido);
        }
      }
    }

    public bool CheckCRCImpExpObjects(SOLRITRAImpExpDataItem item)
    {
      this.InitServer();
      SOLRITRACrcSecurity crc = new SOLRITRACrcSecurity();
      return crc.CheckCRCImpExpObjects(item);
    }

    public string GetWebServiceAddress()
    {
      // Unlike the other methods, InitServer runs only when DBS has not been set yet.
      if (DBS == null)
        InitServer();

      IGParamsModule GParams = SOLRITRABroker.CreateObject<IGParamsModule>("GPARAMSModule");
      GParams.SetDbServices(DBS);
      return SOLRITRAConvert.ToString(GParams.CachedGParams.Resourcews, string.Empty);
    }

    public void InsertUserValrelin(string user, string pass, string email)
    {
      try
      {
        GARMEREL.Lib.Server.SOLRITRAMarketPlaceWS.SOLRITRAMarketPlaceWS MarketPlaceServer = new GARMEREL.Lib.Server.SOLRITRAMarketPlaceWS.SOLRITRAMarketPlaceWS();

        string resourceess = GetWebServiceAddress();
        if (!string.IsNullOrEmpty(resourceess))
          MarketPlaceServer.Url = resourceess;

        // A null or empty reply means success; any text becomes the exception message.
        string retorno = MarketPlaceServer.InsertUsuario(user, pass, email);
        if (!string.IsNullOrEmpty(retorno))
          throw new Exception(retorno);
      }
      catch (Exception e)
      {
        // The rethrown exception carries only the message, not the original type or stack trace.
        throw new Exception(e.Message);
      }
    }

    public void SendForgotPassword(string user, string email)
    {
      try
      {
        GARMEREL.Lib.Server.SOLRITRAMarketPlaceWS.SOLRITRAMarketPlaceWS MarketPlaceServer = new GARMEREL.Lib.Server.SOLRITRAMarketPlaceWS.SOLRITRAMarketPlaceWS();

        string resourceess = GetWebServiceAddress();
        if (!string.IsNullOrEmpty(resourceess))
          MarketPlaceServer.Url = resourceess;

        // The reply follows the same rule as InsertUsuario: any text is raised as the error.
        string retorno = MarketPlaceServer.ForgotPass(user, email);
        if (!string.IsNullOrEmpty(retorno))
          throw new Exception(retorno);
      }
      catch (Exception e)
      {
        throw new Exception(e.Message);
      }
    }
  }
}
