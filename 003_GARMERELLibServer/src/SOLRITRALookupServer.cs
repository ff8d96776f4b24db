using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.Serialization;

using GARMEREL.Lib;

namespace GARMEREL.Lib.Server
{
  [DataContract(Namespace = "http://www.vendor.example/")]
  [SOLRITRAServerInfoAttribute("", "")]
  public class SOLRITRALookupServer : SOLRITRAServer, IRMSLookupServer
  {
    #region IRMSLookupServer Members

    public List<object[]> ReadLookupValuesAssync(ReadLookupValuesAssyncEventArgs args)
    {
      this.InitServer();  // Instancia o ClientCache na sessão

      object[][] result = new object[args.Items.Count][];
      System.Threading.Tasks.Parallel.For(0, args.Items.Count, new System.Action<int>((index) =>
      {
        try
        {
          ReadLookupValuesAssyncItem item = args.Items[index];
          ReadLookupValuesEventArgs ReadLookupArgs = new ReadLookupValuesEventArgs(args.Context, item.ResultFields, item.Filter, item.OwnerData, item.IsValidating);
          using (SOLRITRADataServer svr = (SOLRITRADataServer)SOLRITRABroker.CreateLocalObject(item.DataServerName))
          {
            svr.InitServer(args.Context); // Propaga o contexto da chamada externa.
            result[index] = svr.ReadLookupValues(ReadLookupArgs);
          }
        }
        catch (Exception ex)
        {
          result[index] = new object[] { ex };
        }
      }));

      // Fazemos assim ao invés de uma consulta em Linq para forçar uma materialização e evitar erros de acesso ao result[] na
      // leitura lazy.
      List<object[]> ret = new List<object[]>();
      foreach (object[] item in result)
        ret.Add(item);
      
      return ret;
    }
    #endregion
  }
}
