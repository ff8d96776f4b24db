/*
 * Builds import/export data items and publishes them to a marketplace web service. Export asks a
 * provider server for one item per primary key and merges child items under an existing parent. It
 * then stamps export metadata on every item and its dependences, and serialises each top-level
 * item on its own. The bytes are uploaded under a new Guid and the item's Data is dropped.
 * DoExecute verifies the credentials with the web service and sends the descriptive fields of each
 * item. A failure on one item sets the status to ERROR without stopping the loop. The service URL
 * comes from the Resourcews parameter when that is non-empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.ImpExp;
using GARMEREL.Lib.Server.Properties;

namespace GARMEREL.Lib.Server.ImpExp
{

  [SOLRITRAServerInfoAttribute]
  [SOLRITRAServerSecurityInfoAttribute]
  public class SOLRITRAImpExpExportProcServer : SOLRITRAProcess, IRMSImpExpExportProcServer
  {

    #region GetWebServiceAddress

    public string GetWebServiceAddress()
    {
      // The module is bound to this process's DBS, and the value is read from its cached
      // parameters; null becomes an empty string.
      IGParamsModule GParams = SOLRITRABroker.CreateObject<IGParamsModule>("GPARAMSModule");
      GParams.SetDbServices(DBS);
      return SOLRITRAConvert.ToString(GParams.CachedGParams.Resourcews, string.Empty);
    }

    #endregion

    #region Override

    protected override void DoReadParams(out SOLRITRAParamsProc paramsProc, object ownerData)
    {
      // A fresh parameter object is created; ownerData is not used.
      paramsProc = new SOLRITRAImpExpExportProcParam();
    }

    #endregion

    #region Execute

    protected override void DoExecute(SOLRITRAParamsProc Params)
    {
      string logname = "Valrelin Share";
      // Tracks whether Open ran, so the finally block closes only a log that was opened.
      bool openLog = false;
      try
      {
        GARMEREL.Lib.Server.SOLRITRAMarketPlaceWS.SOLRITRAMarketPlaceWS MarketPlaceServer = new GARMEREL.Lib.Server.SOLRITRAMarketPlaceWS.SOLRITRAMarketPlaceWS();

        string resourceess = GetWebServiceAddress();
        // With an empty address the proxy keeps its default Url.
        if (!string.IsNullOrEmpty(resourceess))
          MarketPlaceServer.Url = resourceess;

        SOLRITRAImpExpExportProcParam impExpParam = (SOLRITRAImpExpExportProcParam)Params;
        // Other export modes do nothing in this method.
        if ((impExpParam.ExportMode == ExportMode.EXPORT_NEW) || (impExpParam.ExportMode == ExportMode.EXPORT_EDIT))
        {
          //Enviar para o VALRELIN SHARE
          ServerLog.Open(logname);
          openLog = true;

          // Only the first element of the returned array decides whether the user is accepted.
          if (MarketPlaceServer.VerifyUser(impExpParam.User, impExpParam.Password)[0])
          {
            foreach (SOLRITRAImpExpDataItem item in ((SOLRITRAImpExpExportProcParam)Params).ExportData.ImpExpItems)
            {
              // Each item has its own try block, so later items are still sent; Exception keeps
              // only the last failure.
              try
              {
                MarketPlaceServer.InsertContentNew(item.nomeItem, item.criador, item.responsavel, item.email, item.produto, item.segmento, item.versaoObj, item.nomeArquivo,
                  item.imgEmByte, item.descricao, item.palavraChave, item.tipo, item.preview, item.url, item.idioma, item.validadeInicial, item.validadeFinal, item.ativo,
                  item.requisito, item.tipoBanco, item.guid);
              }
              catch (Exception ex)
              {
                Exception = ex;
                ServerLog.Write(logname, String.Format(Resources.SLibOcorreuUmErroNaExportacaoDoItem0Erro1, item.nomeArquivo, ex.Message));
                Status = SOLRITRAProcessStatus.ERROR;
              }
            }
          }
          else
          {
            ServerLog.Write(logname, Resources.SLibUsuarioOuSenhaInvalidosNoVALRELINShare);
            Status = SOLRITRAProcessStatus.ERROR;
          }
        }
      }
      finally
      {
        if (openLog) ServerLog.Close(logname);
      }
    }

    /// <summary>
    /// Recursively writes versaoObj into the VERSAO column of every table that has one, first in
    /// this item and then in every dependence at any depth.
    /// </summary>
    private void SetObjectVersion(SOLRITRAImpExpDataItem item, string versaoObj)
    {
      if (item.Data != null)
      {
        foreach (DataTable table in item.Data.Tables)
        {
          if (table.Columns.Contains("VERSAO"))
          {
            foreach (DataRow row in table.Rows)
            {
              row["VERSAO"] = versaoObj;
              item.versaoObj = versaoObj;
            }
          }
        }
      }

      foreach (SOLRITRAImpExpDataItem depItem in item.DependenceItens)
        SetObjectVersion(depItem, versaoObj);
    }

    public void Export(ref SOLRITRAParamsProc Params)
    {
      SOLRITRAImpExpExportProcParam expPar = (SOLRITRAImpExpExportProcParam)Params;
      using (IRMSImpExpProvider ieProv = SOLRITRABroker.CreateServer<IRMSImpExpProvider>(expPar.ProviderName))
      {
        // A key whose item already sits at the top level, matched by FindDataItem, is skipped, so
        // duplicate keys are exported once.
        foreach (object[] id in (List<object[]>)expPar.PrimaryKeyList)
        {
          if (FindDataItem(expPar.ExportData.ImpExpItems, id) == null)
          {
            // Row data is loaded only for the NEW and EDIT modes.
            bool loadData = (expPar.ExportMode == ExportMode.EXPORT_NEW) || (expPar.ExportMode == ExportMode.EXPORT_EDIT);
            expPar.CurrrentContext["IsObjectManagement"] = expPar.IsObjectManagement;
            SOLRITRAImpExpDataItem item = ieProv.Export(loadData, expPar.CurrrentContext, id);
            item.IsObjectManagement = expPar.IsObjectManagement;
            // If an item with this OriginalKey is already listed and this item has a dependence
            // whose first table has IDPAI, that dependence is merged into the listed item and this
            // item is not added.
            if (!FoundChildItems(expPar.ExportData.ImpExpItems, item))
              expPar.ExportData.ImpExpItems.Add(item);

            // Outside object management, or when no version was supplied, null is passed on as the
            // version.
            if (!expPar.IsObjectManagement || string.IsNullOrEmpty(item.versaoObj))
              item.versaoObj = null;

            SetObjectVersion(item, item.versaoObj);
          }
        }

      }

      // Metadata is stamped on the whole tree before the upload loop reads the items.
      SetExportInfoData(expPar);

      //Exportação para o VALRELIN SHARE      
      foreach (SOLRITRAImpExpDataItem item in expPar.ExportData.ImpExpItems)
      {
        // A new container per item means each upload holds exactly one top-level item.
        SOLRITRAImpExpData data = new SOLRITRAImpExpData();
        try
        {
          // Appends whatever follows the last dot: ExtensionName "pack.xml" turns "menu" into
          // "menu.xml". A name without a dot is appended whole, and any exception leaves the name
          // unchanged.
          string[] nomeArquivo = expPar.ExtensionName.Split('.');
          item.nomeArquivo = item.nomeArquivo + "." + nomeArquivo[nomeArquivo.Length - 1];
        }
        catch
        {
          //Se der algum erro ao adicionar a extensão ao nome do arquivo não tratar
        }
        item.produto = "G";
        item.segmento = "7";
        item.validadeFinal = new DateTime(2050, 01, 01);
        item.requisito = String.Empty;
        item.url = String.Empty;
        data.ImpExpItems.Add(item);

        byte[] binaryData = data.Export();
        Guid fileId = Guid.NewGuid();
        // FileId records the Guid under which the bytes were uploaded.
        item.FileId = fileId;

        SOLRITRAFileServer FileServer = new SOLRITRAFileServer();
        FileServer.Upload(fileId, binaryData, binaryData.Length);
        // Data is cleared after the upload; the item's metadata stays in the list.
        item.Data = null;
      }
    }

    /// <summary>
    /// Returns true only when an item with the same OriginalKey is already listed and item has an
    /// IDPAI dependence. That dependence is then added to the listed parent unless it is already
    /// there, checked recursively and by key.
    /// </summary>
    internal static bool FoundChildItems(List<SOLRITRAImpExpDataItem> impExpDataItems, SOLRITRAImpExpDataItem item)
    {
      SOLRITRAImpExpDataItem parentItem = FindDataItem(impExpDataItems, ((object[])item.OriginalKey));
      if (parentItem != null)
      {
        SOLRITRAImpExpDataItem childItem = item.DependenceItens?.Find(i => i.Data.Tables[0].Columns.Contains("IDPAI"));
        if (childItem != null)
        {
          //Caso o item filho esteja sendo exportado, colocá-lo dentro da dependencia do pai
          if (!FoundChildItems(parentItem.DependenceItens, childItem))
            if (FindDataItem(parentItem.DependenceItens, ((object[])childItem.OriginalKey)) == null)
              parentItem.DependenceItens.Add(childItem);

          return true;
        }
      }

      return false;
    }

    private static SOLRITRAImpExpDataItem FindDataItem(List<SOLRITRAImpExpDataItem> impExpDataItems, object[] key)
    {
      // Keys match element by element with Equals and in order: {1,"A"} matches {1,"A"} but not
      // {"A",1}.
      return impExpDataItems.Find(i => ((object[])i.OriginalKey).SequenceEqual(key));
    }

    /// <summary>
    /// Visits each top-level item's dependences and then the item; the overload below also
    /// recurses, so the same values may be written more than once.
    /// </summary>
    private void SetExportInfoData(SOLRITRAImpExpExportProcParam expPar)
    {
      foreach (SOLRITRAImpExpDataItem item in expPar.ExportData.ImpExpItems)
      {
        foreach (SOLRITRAImpExpDataItem depItem in item.DependenceItens)
          SetExportInfoData(expPar, depItem);

        SetExportInfoData(expPar, item);
      }
    }

    private void SetExportInfoData(SOLRITRAImpExpExportProcParam expPar, SOLRITRAImpExpDataItem item)
    {
      foreach (SOLRITRAImpExpDataItem depItem in item.DependenceItens)
        SetExportInfoData(expPar, depItem);

      item.ExportCNPJ = expPar.ExportCNPJ;
      item.ExportDateTime = expPar.ExportDateTime;
      item.ExportProductVersion = expPar.ExportProductVersion;
      item.ExportUserName = expPar.ExportUserName;
      item.NewCRC = "1";
    }

    public string GetCNPJ(int codColigada)
    {
      // Convert.ToString turns a null or DBNull result into an empty string.
      this.InitServer();
      return Convert.ToString(DBS.QueryValue("", @"
        SELECT CGC FROM GCOLIGADA (NOLOCK)
        WHERE CODCOLIGADA = :CODCOLIGADA", codColigada));
    }

    #endregion
  }
}
