using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Data.ORM;
using GARMEREL.Lib.Data.ORM.Utils;
using GARMEREL.Lib.GDIC;
using GARMEREL.Lib.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GARMEREL.Lib.DataProtection.Server
{
   /// <summary>
   /// Classe Server para Logs que sejam gerados pelo módulo de Proteção de Dados
   /// </summary>
   [SOLRITRAServerInfo(typeof(GARMEREL.Lib.Properties.Resources), "DataProtectionServer", "G")]
   public class SOLRITRADataProtectionServer : SOLRITRAServer, IRMSDataProtectionServer
   {
      #region Identificação de Anonimizáveis

      private static IRMSCacheService _timedCacheService = CacheService.CreateTimedCache(typeof(SOLRITRALogin),
                                                                                "DataProtectionCache",
                                                                                TimeSpan.FromMinutes(2), false, CacheIsolation.IsolatedByDataBase,
                                                                                true);
      /// <summary>
      /// Verifica se o nome da tabela e coluna está dentro do dicionário e é anonimizável.
      /// </summary>
      public bool IsPassivelAnonimizacao(string tabela, string coluna)
      {
         return CamposPassiveisAnonimizacaoPorTabela(tabela).FirstOrDefault(d => d.Coluna.Equals(coluna, StringComparison.InvariantCultureIgnoreCase)) != null;
      }

      /// <summary>
      /// Retorna uma lista com todos os campos anonimizáveis anonimizáveis para as tabelas passadas por parametro
      /// </summary>
      /// <param name="tabelas"></param>
      public IEnumerable<SOLRITRAProtectedFieldDto> CamposPassiveisAnonimizacao(IEnumerable<string> tabelas)
      {
         return tabelas.SelectMany(t => CamposPassiveisAnonimizacaoPorTabela(t)).ToList(); 
      }

      public IEnumerable<SOLRITRAProtectedFieldDto> CamposPassiveisAnonimizacaoPorTabela(string tabela)
      {
         const string CACHEKEY = "DataProtectionInfo_";

         var nomeModuloTabela = $"{CACHEKEY}{tabela}";
         var lstGDic = _timedCacheService.Get<List<SOLRITRAProtectedFieldDto>>(nomeModuloTabela);
         if (lstGDic == null)
         {
            var resultadoAnonimizacao = GetPassiveisDeAnonimizacao(tabela);
            lstGDic = resultadoAnonimizacao.Select(t => new SOLRITRAProtectedFieldDto(t.Tabela, t.Coluna)).ToList();
            _timedCacheService.Put(nomeModuloTabela, lstGDic);
         }
         return lstGDic;
      }  
      
      private IEnumerable<GDIC.GDIC> GetPassiveisDeAnonimizacao(string tabela)
      {
         InitServer();
         var parameters = new Dictionary<string, object>();
         var parameterTabela = parameters.AddNewParameterAndNameIt("nomeTabela", tabela, DBS.Dialect);
         var parameterAnonimizavel = parameters.AddNewParameterAndNameIt("anonimizavel", true, DBS.Dialect);

         var resultado = DBS.GetAll<GDIC.GDIC>($"SELECT TABELA, COLUNA FROM GDIC WHERE TABELA = {parameterTabela} AND ANONIMIZAVEL = {parameterAnonimizavel}", parameters);
         return resultado;
      }

      #endregion

      #region Logs e Rastreio de uso dados Pessoais

      /// <summary>
      /// Função que gera log de visualização, isto é, quando determinado campo anonimizável tenha sido consultado
      /// por algum relatorio (GARMEREL Nucleo) ou por (GARMEREL Xpert) 
      /// </summary>
      public void WriteViewLog(DataProtectionReadLogDTO dto)
      {
         var principal = SOLRITRAContextManager.Principal;

         if (SOLRITRABroker.IsSlave)
         {
            var thread = new Thread(() =>
            {
               Thread.CurrentPrincipal = principal;
               this.InitServer();
               using (var dataProtectionModule = this.CreateModule<IRMSDataProtectionModule>("SOLRITRADataProtectionModule"))
               {
                  dataProtectionModule.WriteViewLog(dto);
               }
               this.DBS.CloseConnection();
            });
            thread.Name = $"DataProtectionReadLog: {dto.Routine}";
            Threading.RMTaskPool.Add(thread);
            thread.Start();
         }
         else
         {
            Task.Factory.StartNew(() =>
               {
                  Thread.CurrentPrincipal = principal;
                  this.InitServer();
                  using (var dataProtectionModule = this.CreateModule<IRMSDataProtectionModule>("SOLRITRADataProtectionModule"))
                  {
                     dataProtectionModule.WriteViewLog(dto);
                  }
                  this.DBS.CloseConnection();
               });
         }
      }
      #endregion
   }

   /// <summary>
   /// Classe de mapeamento do objeto GDataProtectionReadLog na base de dados
   /// </summary>
   public class GDataProtectionReadLog : SOLRITRABaseORMDataModel
   {
      public GDataProtectionReadLog() : base()
      {
      }

      /// <summary>
      /// Nome do usuário que consultou o campo anonimizável
      /// </summary>
      public string Username { get; set; }

      /// <summary>
      /// Nome do Host que consultou o campo anonimizável
      /// </summary>     
      public string Hostname { get; set; }

      /// <summary>
      /// Endereço de IP na máquina host que consultou o campo anonimizável
      /// </summary>     
      public string MachineIp { get; set; }

      /// <summary>
      /// Rotina responsável por listar as informações do dashboard
      /// </summary>
      public string Routine { get; set; }

      /// <summary>
      /// Data em que  foi realizada a consulta
      /// </summary>
      public DateTime AccessDate { get; set; }
   }
}
