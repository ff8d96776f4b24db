/*
 * Serves licence-server requests for the application. Most public methods follow one pattern:
 * trace the request, get a cloud client for the configured licence-server address through
 * GetLSClient, call it inside a using block, then trace the response or the error. The address and
 * port come lazily from cached G_PARAMS, and the first read of them also runs InitServer.
 * GetLicense is the central path: it adds company and database data read from the database and
 * cached for 24 hours, retries once after clearing the G_PARAMS cache, then answers the pending
 * items LS000, LS001, LS002, LS003 and LS007. LS006 usage records are buffered in static caches
 * shared by every instance and flushed in batches under one static lock, and several sends run as
 * unawaited background tasks.
 */
using System;using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Diagnostics;
using System.Threading.Tasks;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.LicenceServer;
using GARMEREL.Lib.LicenceServer.Logger;
using GARMEREL.Lib.LicenseServer;
using GARMEREL.Lib.Server.Properties;
using GARMEREL.Lib.Utils;
using GARMEREL.Lib.Version;
using Newtonsoft.Json;
using VALRELIN.Licence.LSCloud;
using DatabaseInfo = VALRELIN.Licence.LSCloud.DatabaseInfo;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Licence-server facade behind IRMSLicenseServerCloud. The only per-instance state is the lazy
  /// G_PARAMS module; the caches and the LS006 lock are static, so all instances in the process
  /// share them.
  /// </summary>
  [SOLRITRAServerInfo("", "")]
  public class SOLRITRALicenseServerCloud : SOLRITRAServer, IRMSLicenseServerCloud
  {
    #region Variáveis

    /// <summary>
    /// Cache que registra as informações do VALRELIN Analytics
    /// </summary>
    private static IRMSCacheService ls006Cache = CacheService.CreateCache(typeof(SOLRITRALicenseServerCloud), "ls006Cache", CacheIsolation.NoIsolation, false);

    /// <summary>
    /// Guarda o tempo desde que o último LS006 foi enviado ao Licence Server. Serve para intercalar entre envios de requisições.
    /// </summary>
    private static IRMSCacheService ls006StopwatchCache = CacheService.CreateCache(typeof(SOLRITRALicenseServerCloud), "ls006StopwatchCache", CacheIsolation.NoIsolation, false);

    /// <summary>
    /// Serie do GARMEREL
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    private const string SERIE_INFORMATION = "serie";

    /// <summary>
    /// Cache que registra o envio de interações com o licence server
    /// </summary>
    private static IRMSCacheService loggerCache = CacheService.CreateCache(typeof(SOLRITRALicenseServerCloud), "loggerCache", CacheIsolation.NoIsolation, false);

    /// <summary>
    /// Cache que registra as informações da coligada e do banco de dados
    /// </summary>
    private static IRMSCacheService DBDataCache = CacheService.CreateTimedCache(typeof(SOLRITRALicenseServerCloud), "DBDataCache", TimeSpan.FromHours(24));

    /// <summary>
    /// Key utilizada para o cache
    /// </summary>
    private const string LOGGER_KEY = "LOGGERKEY";

    /// <summary>
    /// Objeto de LOCK para sincronizar as requisições de LS006 chegando ao binário
    /// </summary>
    private static readonly object lockObject = new object();

    /// <summary>
    /// Minutos considerados para envio da mensagem LS006
    /// </summary>
    private const int DEFAULT_MINUTES_TO_SEND_LS006 = 10;

    /// <summary>
    /// Created on first use: the factory runs InitServer and then creates GParamsModule, so nothing
    /// touches the database or G_PARAMS until ServerIp or ServerPort is first read. A Lazy built
    /// from a factory alone is thread-safe, so the factory runs once per instance.
    /// </summary>
    private readonly Lazy<IGParamsModule> _gParamsModule;

    /// <summary>
    /// Oracle company lookup. The first SELECT matches the requested code, and the second adds the
    /// lowest-numbered active company (ROWNUM = 1 over an ordered subquery), so a row is usually
    /// present even for an unknown code. Code 0 is excluded in both halves. The code is passed as
    /// the single query argument by GetColigadaInfo.
    /// </summary>
    private const string QueryGetColigadaOracle = @"SELECT CODCOLIGADA, CGC, NOME, NOMEFANTASIA, PAIS FROM GCOLIGADA (NOLOCK) WHERE CODCOLIGADA <> 0 AND CODCOLIGADA = :CODCOLIGADA
            UNION ALL
            SELECT * FROM (SELECT CODCOLIGADA, CGC, NOME, NOMEFANTASIA, PAIS FROM GCOLIGADA (NOLOCK) WHERE CODCOLIGADA <> 0 AND ATIVO = 'T' ORDER BY CODCOLIGADA) WHERE ROWNUM = 1";

    /// <summary>
    /// Same lookup for other databases, using TOP 1 in place of ROWNUM. The derived table carries
    /// the alias GCOLIGADA because SQL Server requires derived tables to be named.
    /// </summary>
    private const string QueryGetColigadaDefault = @"SELECT CODCOLIGADA, CGC, NOME, NOMEFANTASIA, PAIS FROM GCOLIGADA (NOLOCK) WHERE CODCOLIGADA <> 0 AND CODCOLIGADA = :CODCOLIGADA
          UNION ALL
          SELECT * FROM (SELECT TOP 1 CODCOLIGADA, CGC, NOME, NOMEFANTASIA, PAIS FROM GCOLIGADA (NOLOCK) WHERE CODCOLIGADA <> 0 AND ATIVO = 'T' ORDER BY CODCOLIGADA) GCOLIGADA";
    #endregion

    #region Propriedades

    /// <summary>
    /// Each access reads CachedGParams through the lazy module rather than a stored copy, and the
    /// very first access triggers InitServer and module creation.
    /// </summary>
    private string ServerIp => _gParamsModule.Value.CachedGParams.Licenceserveraddress;
    /// <summary>
    /// Falls back to port 5555 when the G_PARAMS port is null.
    /// </summary>
    private int ServerPort => _gParamsModule.Value.CachedGParams.Licenceserverport ?? 5555;

    #endregion

    #region Construtor

    /// <summary>
    /// Only wires the lazy module; no server initialisation happens at construction.
    /// </summary>
    public SOLRITRALicenseServerCloud()
    {
      _gParamsModule = new Lazy<IGParamsModule>(() =>
      {
        InitServer();

        return CreateModule<IGParamsModule>("GParamsModule");
      });
    }

    #endregion

    #region Interface

    /// <summary>
    /// Pergunta se a instalacao é full determinado ou não
    /// </summary>
    public bool GetInfoFullDeterminado(string clientIP, int clientPort, int MDIThreadId)
    {
      // Summary of server IP and port, client IP and port and desktop thread, reused in the
      // request and response traces. Reading ServerIp here can be the call that initialises the
      // lazy module.
      var baseDados = $"SIP:{ServerIp}, SP:{ServerPort}, CIP:{clientIP}, CP:{clientPort}, MDIThreadId:{MDIThreadId}";
      WriteTrace(nameof(GetInfoFullDeterminado), "Request", baseDados, MDIThreadId, MDIThreadId);

      string result = "false";

      // Each call opens its own client for the configured server, tagged with the current
      // principal's name, and disposes it when the using block ends. MDIThreadId is passed in both
      // thread positions.
      using (var client = GetLSClient(clientIP, clientPort, MDIThreadId, MDIThreadId, SOLRITRAContextManager.Principal.Identity.Name))
      {
        var request = new LSGetInfoRequest
        {
          method = "getInfo",
          information = "fullDeterminado",
        };

        try
        {
          result = client.LSGetInfo(request);
        }
        catch (Exception ex)
        {
          WriteTrace(nameof(GetInfoFullDeterminado), "Error", ex.Message, MDIThreadId, MDIThreadId);
          // The error is traced before rethrowing, so the caller still gets the original
          // exception. No response trace is written on failure.
          throw;
        }
      }

      WriteTrace(nameof(GetInfoFullDeterminado), "Response", baseDados + ", Response: " + Convert.ToString(result),
          MDIThreadId, MDIThreadId);

      // Convert.ToBoolean accepts "true" or "false" in any letter case, yields false for a null
      // string and throws FormatException for any other text.
      return Convert.ToBoolean(result);
    }

    public int GetInfoSegment(string clientIP, int clientPort, int MDIThreadId)
    {
      var baseDados = $"SIP:{ServerIp}, SP:{ServerPort}, CIP:{clientIP}, CP:{clientPort}, MDIThreadId:{MDIThreadId}";
      WriteTrace(nameof(GetInfoSegment), "Request", baseDados, MDIThreadId, MDIThreadId);

      var result = "0";

      // Same per-call client pattern as GetInfoFullDeterminado, asking for the "segment"
      // information key.
      using (var client = GetLSClient(clientIP, clientPort, MDIThreadId, MDIThreadId, SOLRITRAContextManager.Principal.Identity.Name))
      {
        var request = new LSGetInfoRequest
        {
          method = "getInfo",
          information = "segment",
        };

        try
        {
          result = client.LSGetInfo(request);
        }
        catch (Exception ex)
        {
          WriteTrace(nameof(GetInfoSegment), "Error", ex.Message, MDIThreadId, MDIThreadId);
          throw;
        }
      }

      WriteTrace(nameof(GetInfoSegment), "Response", baseDados + ", Response: " + Convert.ToString(result),
          MDIThreadId, MDIThreadId);

      // Convert.ToInt32 returns 0 for a null string and throws FormatException for non-numeric
      // text, for example "12a".
      return Convert.ToInt32(result);
    }

    public int GetInfoSerie(string clientIP, int clientPort, int MDIThreadId)
    {
      var baseDados = $"SIP:{ServerIp}, SP:{ServerPort}, CIP:{clientIP}, CP:{clientPort}, MDIThreadId:{MDIThreadId}";
      WriteTrace(nameof(GetInfoSerie), "Request", baseDados, MDIThreadId, MDIThreadId);

      var result = "0";

      using (var client = GetLSClient(clientIP, clientPort, MDIThreadId, MDIThreadId, SOLRITRAContextManager.Principal.Identity.Name))
      {
        var request = new LSGetInfoRequest
        {
          method = "getInfo",
          information = SERIE_INFORMATION
        };

        try
        {
          result = client.LSGetInfo(request);
        }
        catch (Exception ex)
        {
          WriteTrace(nameof(GetInfoSerie), "Error", ex.Message, MDIThreadId, MDIThreadId);
          throw;
        }
      }

      WriteTrace(nameof(GetInfoSerie), "Response", baseDados + ", Response: " + Convert.ToString(result),
          MDIThreadId, MDIThreadId);

      // Same integer conversion as GetInfoSegment; the information key is SERIE_INFORMATION.
      return Convert.ToInt32(result);
    }

    public string GetInfoVersion(string clientIP, int clientPort, int MDIThreadId)
    {
      var baseDados = $"SIP:{ServerIp}, SP:{ServerPort}, CIP:{clientIP}, CP:{clientPort}, MDIThreadId:{MDIThreadId}";
      WriteTrace(nameof(GetInfoVersion), "Request", baseDados, MDIThreadId, MDIThreadId);

      var result = "0";

      using (var client = GetLSClient(clientIP, clientPort, MDIThreadId, MDIThreadId, SOLRITRAContextManager.Principal.Identity.Name))
      {
        var request = new LSGetInfoRequest
        {
          method = "getInfo",
          information = "version"
        };

        try
        {
          result = client.LSGetInfo(request);
        }
        catch (Exception ex)
        {
          WriteTrace(nameof(GetInfoVersion), "Error", ex.Message, MDIThreadId, MDIThreadId);
          throw;
        }
      }

      WriteTrace(nameof(GetInfoVersion), "Response", baseDados + ", Response: " + Convert.ToString(result),
          MDIThreadId, MDIThreadId);

      // The version reply is returned as text, with no conversion.
      return result;
    }

    /// <summary>
    /// Makes two attempts. Any failure of the first clears the G_PARAMS cache and repeats
    /// InternalGetLicense with the same arguments, and that first exception is discarded. Only a
    /// failure of the second attempt is traced, with the full exception text, and rethrown.
    /// </summary>
    public SOLRITRALicenseInfo GetLicense(string clientIP, int clientPort, int MDIThreadId, int threadId,
                                          int slotId, int coligada, string usuario, string actionName,
                                          SOLRITRAHardwareInfo workstationInfo, bool userIsFullDeterminado = false)
    {
      try
      {
        return InternalGetLicense(clientIP, clientPort, MDIThreadId, threadId, slotId, coligada, usuario,
           actionName, workstationInfo, userIsFullDeterminado);
      }
      catch (Exception)
      {
        try
        {
          // Tenta limpar os dados de G_PARAMS do cache do servidor para melhoras os problemas de falhas de comunicacao entre o client e o servidor
          // Limpa o cache do GParams para recarregar os dados do G_PARAMS
          using (var gparamsCache = CreateModule<IGParamsCacheManagement>("GParamsModule"))
          {
            gparamsCache.ClearCache();
          }

          return InternalGetLicense(clientIP, clientPort, MDIThreadId, threadId, slotId, coligada, usuario,
          actionName, workstationInfo, userIsFullDeterminado);
        }
        catch (Exception ex)
        {
          var baseDados = $"SIP:{ServerIp}, SP:{ServerPort}, CIP:{clientIP}, CP:{clientPort}, MDIThreadId:{MDIThreadId}," +
                  $" Thread:{threadId}, Usuario:{usuario}, Routine:{actionName}";
          WriteTrace(nameof(GetLicense), "Error", baseDados + ", " + ex.ToString(), MDIThreadId, threadId, null);
          throw;
        }
      }
    }

    /// <summary>
    /// Requests one licence and answers the server's pending items. Company and database data are
    /// read first, possibly from DBDataCache, because the request carries the company's federal id
    /// and the database name. On failure it may try other slots. On success it builds the licence
    /// info and runs one handler per pending code, and most handlers only queue their sends, so the
    /// method can return before those sends finish.
    /// </summary>
    private SOLRITRALicenseInfo InternalGetLicense(string clientIP, int clientPort, int MDIThreadId, int threadId,
                                          int slotId, int coligada, string usuario, string actionName,
                                          SOLRITRAHardwareInfo workstationInfo, bool userIsFullDeterminado)
    {
      var baseDados = $"SIP:{ServerIp}, SP:{ServerPort}, CIP:{clientIP}, CP:{clientPort}, MDIThreadId:{MDIThreadId}," +
                      $" Thread:{threadId}, Usuario:{usuario}, Routine:{actionName}";
      WriteTrace(nameof(GetLicense), "Start", baseDados, MDIThreadId, threadId, null);

      // When the query raises a DbException, GetColigadaInfo returns a fixed record instead of
      // throwing, so the request still goes out.
      var coligadaInfo = GetColigadaInfo(coligada);
      // An empty database name here means the database query failed or returned no row.
      var dbInfo = GetDatabaseInfo();

      SOLRITRALicenseInfo result = new SOLRITRALicenseInfo();

      using (var client = GetLSClient(clientIP, clientPort, MDIThreadId, threadId, usuario))
      {
        var request = new LSRequest
        {
          federalId = coligadaInfo.FederalId,
          moduleId = slotId.ToString(),
          ownerClientIP = clientIP,
          ownerClientPort = clientPort,
          ownerServerIP = clientIP,
          ownerThread = MDIThreadId,
          routine = actionName,
          userId = usuario,
          fullDeterminado = userIsFullDeterminado,
          ERPVersion = SOLRITRAVersion.CorporeVersion,
          database = dbInfo.database
        };

        // The whole request, including user, routine and database name, is serialised into the
        // trace before it is sent.
        WriteTrace(nameof(GetLicense), "Request", baseDados + ", JSON:" + JsonConvert.SerializeObject(request), MDIThreadId, threadId, null);

        string LS000_Raw, LS000_Response;
        try
        {
          LS000_Raw = client.LSGetLicense(request);
          LS000_Response = LS000_Raw;
        }
        catch (Exception ex)
        {
          WriteTrace(nameof(GetLicense), "Error", ex.Message, MDIThreadId, threadId, null);
          throw;
        }

        // The raw reply string is deserialised into LSResponse. Its sucessful flag chooses between
        // the error path and the pending-item path, and it is also written as the result column of
        // the trace.
        LSResponse LS000_Response_Obj = JsonConvert.DeserializeObject<LSResponse>(LS000_Response);

        WriteTrace(nameof(GetLicense), "Response", baseDados + ", JSON:" + LS000_Response,
            MDIThreadId, threadId, LS000_Response_Obj.sucessful.ToString());

        // On failure no pending items are processed, and the method returns either a licence from
        // another slot or a licence carrying the server's error code and Portuguese description.
        if (!LS000_Response_Obj.sucessful)
        {
          // Caso nao tenha o modulo carregado, penso em qual modulo esta sendo utilizado
          if (LS000_Response_Obj.error.errorCode == (int)SOLRITRALicenseError.Error.ModuleNotCharged && slotId == 507)
          {
            // Recupera a lista de modulos e da um shuffle ele e tenta logar em cada modulo
            // Se conseguir retorna a licença
            // Caso contrario desiste e retorna a licença do SOLRITRAConnect que não serah liberada (Como soh vai conseguir logar no modulo CorporeRM ele conseguirá apagar o modulo correto)
            var slots = SOLRITRAListUtils.Randomize(SOLRITRALicenseConstants.Slots.Values.ToList());
            // Reached only for slot 507 when the server reports ModuleNotCharged. Every other slot
            // in SOLRITRALicenseConstants.Slots is tried in random order through the public
            // GetLicense, so each attempt also gets its own retry. Because 507 is skipped in this
            // loop, the nested calls cannot enter this branch again. An exception from any nested
            // attempt ends the loop and propagates.
            foreach (var slot in slots)
            {
              if (slot == 507)
              {
                continue;
              }
              result = GetLicense(clientIP, clientPort, MDIThreadId, threadId, slot, coligada, usuario,
                actionName, workstationInfo, userIsFullDeterminado);

              if (!result.HasError())
              {
                // The first slot whose licence has no error is returned as is, so its Slot differs
                // from the one requested.
                return result;
              }
            }
          }
          // caso nao tenha sucesso retorna a licença com o erro e não envia os informações das requisições
          return new SOLRITRALicenseInfo(new SOLRITRALicenseError(LS000_Response_Obj.error.errorCode,
          LS000_Response_Obj.error.description.pt))
          {
            Id = Math.Abs((MDIThreadId.ToString() + threadId.ToString()).GetHashCode()),
            Credential = client.Credential,
            ThreadId = threadId,
            MDIThreadId = MDIThreadId,
            UniqueId = LS000_Response_Obj.uniqueId,
            Routine = actionName,
            Slot = slotId,
            User = usuario,
            CodColigada = coligada
          };
        }

        // Id is the absolute hash of the two thread ids joined as text; for example, MDIThreadId
        // 12 and threadId 3 give Math.Abs("123".GetHashCode()). The pair 1 and 23 yields the same
        // text and therefore the same Id.
        result = new SOLRITRALicenseInfo
        {
          Id = Math.Abs((MDIThreadId.ToString() + threadId.ToString()).GetHashCode()),
          Credential = client.Credential,
          ThreadId = threadId,
          MDIThreadId = MDIThreadId,
          UniqueId = LS000_Response_Obj.uniqueId,
          Routine = actionName,
          Slot = slotId,
          User = usuario,
          CodColigada = coligada
        };

        // Each entry in the pending list is handled in list order on this thread. Codes not named
        // in the switch are ignored. LS000 takes effect at once, while LS001, LS002, LS003 and
        // LS007 only queue background sends.
        foreach (var p in LS000_Response_Obj.pendent)
        {
          switch (p.code)
          {
            case "LS000":
              // Copies the Portuguese text of the pending message into the warning carried by the
              // returned licence.
              ProcessPendentLS000(result, p);
              break;
            // p.info is sent as the user id, together with the full name, mail and identity id
            // taken from the current principal.
            case "LS001":
              // Envio as informações de usuário para o licence server
              SetInfoUsuario(clientIP, clientPort, MDIThreadId, p.info, SOLRITRAContextManager.Principal.UserFullName,
                  SOLRITRAContextManager.Principal.UserMail, SOLRITRAContextManager.Principal.IdFluigIdentity);
              break;
            // Reuses the company data already loaded for this request and authenticates with the
            // credential of the new licence.
            case "LS002":
              // Envio as informações da coligada para o licence server
              ProcessPendentLS002(clientIP, clientPort, MDIThreadId, client.Credential, coligadaInfo);
              break;
            // clientIP is passed twice: once to open the client and once as the workstation
            // address inside the payload.
            case "LS003":
              ProcessPendentLS003(clientIP, clientPort, MDIThreadId, client.Credential, workstationInfo, clientIP);
              break;
            // Calls GetDatabaseInfo again, which normally hits DBDataCache after the lookup made
            // for the request.
            case "LS007":
              ProcessPendentLS007(clientIP, clientPort, MDIThreadId);
              break;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Asks for the on-demand value of a slot for this database instance
    /// (CacheService.GetDataBaseId) and returns the server's integer unchanged.
    /// </summary>
    public int GetOnDemand(string clientIP, int clientPort, int MDIThreadId, int slot)
    {
      var baseDados = $"SIP:{ServerIp}, SP:{ServerPort}, CIP:{clientIP}, CP:{clientPort}, MDIThreadId:{MDIThreadId}," +
                      $" Slot:{slot}";
      WriteTrace(nameof(GetOnDemand), "Request", baseDados, MDIThreadId, MDIThreadId);

      int result = 0;

      using (var client = GetLSClient(clientIP, clientPort, MDIThreadId, MDIThreadId, SOLRITRAContextManager.Principal.Identity.Name))
      {
        try
        {
          result = client.LSGetOnDemand(new LSOnDemandRequest { moduleId = slot.ToString(), instanceId = CacheService.GetDataBaseId() });
        }
        catch (Exception ex)
        {
          WriteTrace(nameof(GetOnDemand), "Error", ex.Message, MDIThreadId, MDIThreadId);
          throw;
        }
      }

      WriteTrace(nameof(GetOnDemand), "Response", baseDados + ", Response: " + Convert.ToString(result), MDIThreadId, MDIThreadId);

      return result;
    }

    /// <summary>
    /// Sends the same on-demand request with required set to recordCount. It returns true when
    /// recordCount is at least the returned value: a reply of 50 gives false for 40 records and
    /// true for 50 or 60.
    /// </summary>
    public bool ValidateOnDemand(string clientIP, int clientPort, int MDIThreadId, int slot, int recordCount)
    {
      var baseDados = $"SIP:{ServerIp}, SP:{ServerPort}, CIP:{clientIP}, CP:{clientPort}, MDIThreadId:{MDIThreadId}," +
                      $" Slot:{slot}, RecordCount:{recordCount}";
      WriteTrace(nameof(ValidateOnDemand), "Request", baseDados, MDIThreadId, MDIThreadId);

      int result = 0;

      using (var client = GetLSClient(clientIP, clientPort, MDIThreadId, MDIThreadId, SOLRITRAContextManager.Principal.Identity.Name))
      {
        try
        {
          result = client.LSGetOnDemand(new LSOnDemandRequest { moduleId = slot.ToString(), required = recordCount, instanceId = CacheService.GetDataBaseId() });
        }
        catch (Exception ex)
        {
          WriteTrace(nameof(ValidateOnDemand), "Error", ex.Message, MDIThreadId, MDIThreadId);
          throw;
        }
      }

      WriteTrace(nameof(ValidateOnDemand), "Response", baseDados + ", Response: " + Convert.ToString(result), MDIThreadId, MDIThreadId);

      return recordCount >= result;
    }

    /// <summary>
    /// Returns the server's total for the slot unchanged; the request carries only the slot number.
    /// </summary>
    public int GetTotal(string clientIp, int clientPort, int MDIThreadId, int slot)
    {
      var baseDados = $"SIP:{ServerIp}, SP:{ServerPort}, CIP:{clientIp}, CP:{clientPort}, MDIThreadId:{MDIThreadId}," +
                      $" Slot:{slot}";
      WriteTrace(nameof(GetTotal), "Request", baseDados, MDIThreadId, MDIThreadId);

      int result = 0;

      using (var client = GetLSClient(clientIp, clientPort, MDIThreadId, MDIThreadId, SOLRITRAContextManager.Principal.Identity.Name))
      {
        try
        {
          result = client.LSGetTotal(slot);
        }
        catch (Exception ex)
        {
          WriteTrace(nameof(GetTotal), "Error", ex.Message, MDIThreadId, MDIThreadId);
          throw;
        }
      }

      WriteTrace(nameof(GetTotal), "Response", baseDados + ", Response: " + Convert.ToString(result), MDIThreadId,
          MDIThreadId);

      return result;
    }

    /// <summary>
    /// Checks the configured address, while the overload below checks an explicit address. Both end
    /// in InternalGetVersion.
    /// </summary>
    public int GetVersion(string clientIP, int clientPort, int MDIThreadId)
    {
      return InternalGetVersion(clientIP, clientPort, MDIThreadId, ServerIp, ServerPort);
    }

    public int GetVersion(string clientIP, int clientPort, int MDIThreadId, string serverIp, int serverPort)
    {
      return InternalGetVersion(clientIP, clientPort, MDIThreadId, serverIp, serverPort);
    }

    /// <summary>
    /// Libera uma licença do licence server.
    /// </summary>
    public void ReleaseLicense(string clientIp, int clientPort, int MDIThreadId, int threadId,
                                    string usuario, byte[] credential)
    {
      // The release itself runs asynchronously; see ExecuteReleaseLicense.
      ExecuteReleaseLicense(clientIp, clientPort, MDIThreadId, threadId, usuario, credential);
    }

    /// <summary>
    /// Releases each licence using the client data stored in it. Each release is queued on its own
    /// background task, so the loop returns without waiting, and one failing release does not stop
    /// the others.
    /// </summary>
    public void ReleaseLicenseBatch(IEnumerable<SOLRITRALicenseInfo> info)
    {
      foreach (var licenseInfo in info)
      {
        ExecuteReleaseLicense(licenseInfo.ClientIp, licenseInfo.ClientPort, licenseInfo.MDIThreadId,
          licenseInfo.MDIThreadId, licenseInfo.User, licenseInfo.Credential);
      }
    }

    /// <summary>
    /// Traces the request, queues the release on a background Task that is not awaited, and traces
    /// "OK" right away. The OK trace therefore does not show that the server accepted the release.
    /// The credential selects which licence the client frees. An exception rethrown inside the task
    /// stays in that task and does not reach the caller.
    /// </summary>
    internal void ExecuteReleaseLicense(string clientIp, int clientPort, int MDIThreadId, int threadId,
                                    string usuario, byte[] credential)
    {
      var baseDados = $"SIP:{ServerIp}, SP:{ServerPort}, CIP:{clientIp}, CP:{clientPort}, MDIThreadId:{MDIThreadId}," +
                      $" Thread:{threadId}, Usuario:{usuario}";
      WriteTrace(nameof(ReleaseLicense), "Request", baseDados, MDIThreadId, threadId);

      Task.Run(() =>
      {
        using (var client = GetLSClient(clientIp, clientPort, MDIThreadId, threadId, usuario, credential))
        {
          try
          {
            client.LSReleaseLicense();
          }
          catch (Exception ex)
          {
            WriteTrace(nameof(ReleaseLicense), "Error", ex.Message, MDIThreadId, threadId);
            throw;
          }
        }
      });

      WriteTrace(nameof(ReleaseLicense), "Response", baseDados + ", Response: " + "OK", MDIThreadId, threadId);
    }

    /// <summary>
    /// Renova uma licença por um determinado período de tempo.
    /// </summary>
    public int RenewLicense(string clientIp, int clientPort, int MDIThreadId, int threadId, string usuario, byte[] credential)
    {
      var baseDados = $"SIP:{ServerIp}, SP:{ServerPort}, CIP:{clientIp}, CP:{clientPort}, MDIThreadId:{MDIThreadId}," +
                      $" Thread:{threadId}, Usuario:{usuario}";
      int result = 0;

      try
      {
        WriteTrace(nameof(RenewLicense), "Request", baseDados, MDIThreadId, threadId, null);

        // Runs the first renew attempt; only LSCloudClientSocketException leads to the retry loop
        // below.
        result = RenewLicenseInternal(clientIp, clientPort, MDIThreadId, threadId, usuario, credential);

        WriteTrace(nameof(RenewLicense), "Response", baseDados + ", Response: " + Convert.ToString(result),
            MDIThreadId, threadId);

        return result;
      }
      catch (LSCloudClientSocketException ex)
      {
        // The number of retries comes from the broker's notifications-per-cycle setting, and the
        // pause is the renew interval divided evenly by it, in milliseconds as Thread.Sleep takes
        // it. For example, 60000 with 3 chances gives up to 3 more attempts with 20000 ms sleeps,
        // and integer division turns 10000 over 3 into 3333. A count of 0 makes the division throw
        // DivideByZeroException out of this catch.
        SOLRITRABrokerModule brokerModule = CreateModule<SOLRITRABrokerModule>("SOLRITRABrokerModule");
        int qtdChances = brokerModule.GetLicenceServerNotificationsPerCicle();

        int intervalo = GetRenewInterval() / qtdChances;
        for (int i = 1; i <= qtdChances; i++)
        {
          try
          {
            WriteTrace(nameof(RenewLicense), $"Retry: {i}", baseDados, MDIThreadId, threadId, null);

            result = RenewLicenseInternal(clientIp, clientPort, MDIThreadId, threadId, usuario, credential);

            WriteTrace(nameof(RenewLicense), "Response", baseDados + ", Response: " + Convert.ToString(result), MDIThreadId, threadId);

            return result;
          }
          catch
          {
            // The failed retry's exception is dropped and the thread sleeps, including after the
            // last attempt. Once every retry fails, the first socket exception is the one
            // rethrown.
            System.Threading.Thread.Sleep(intervalo);
          }
        }

        WriteTrace(nameof(RenewLicense), "Error", ex.Message, MDIThreadId, threadId);
        throw;
      }
      catch (Exception ex)
      {
        // Any other exception is traced and rethrown without a retry.
        WriteTrace(nameof(RenewLicense), "Error", ex.Message, MDIThreadId, threadId);

        throw;
      }
    }

    /// <summary>
    /// Makes one renew call on a fresh client bound to the licence's credential and returns the
    /// server's integer unchanged.
    /// </summary>
    private int RenewLicenseInternal(string clientIp, int clientPort, int MDIThreadId, int threadId, string usuario, byte[] credential)
    {
      int result = 0;

      using (var client = GetLSClient(clientIp, clientPort, MDIThreadId, threadId, usuario, credential))
      {
        result = client.LSRenewLicense();
      }

      return result;
    }

    /// <summary>
    /// Envia ao licence server as métricas da execução de uma rotina
    /// </summary>
    /// <param name="clientIP">IP do cliente onde a licença está sendo processada</param>
    /// <param name="clientPort">Porta do cliente onde a licença está sendo processada</param>
    /// <param name="MDIThreadId">ID do desktop no qual a licença está sendo processada</param>
    /// <param name="coligada">ID da coligada que está tentando obter a licença</param>
    /// <param name="usuario">Usuário logado no CorporeRM</param>
    /// <param name="metrics">Métricas da execução de uma rotina</param>
    public int SendMetrics(string clientIP, int clientPort, int MDIThreadId, int coligada, string usuario,
                                         byte[] credential, List<SOLRITRALicenceMetric> metrics)
    {
      // Metrics are serialised once, and the same string is both traced and sent, so the trace
      // shows the exact payload.
      string serializedMetrics = JsonConvert.SerializeObject(new LSSendMetricsSyncRequest { metrics = metrics });
      var baseDados = $"SIP:{ServerIp}, SP:{ServerPort}, CIP:{clientIP}, CP:{clientPort}," +
                      $" MDIThreadId:{MDIThreadId}, Thread:{coligada}, Usuario:{usuario}, JSON:{serializedMetrics}";

      WriteTrace(nameof(SendMetrics), "Request", baseDados, MDIThreadId, coligada);

      int result = 0;
      using (ILSCloudClient client = GetLSClient(clientIP, clientPort, MDIThreadId, coligada, usuario, credential))
      {
        try
        {
          result = client.LSSendMetric(serializedMetrics);
        }
        catch (Exception ex)
        {
          WriteTrace(nameof(SendMetrics), "Error", ex.Message, MDIThreadId, coligada);
          throw;
        }
      }

      WriteTrace(nameof(SendMetrics), "Response", baseDados + ", Response: " + Convert.ToString(result),
          MDIThreadId, coligada);

      return result;
    }

    /// <summary>
    /// Builds the LS001 payload on the calling thread and sends it on a background task. The outer
    /// catch sees only failures that happen before the task is queued. Send failures are traced
    /// inside the task, and their rethrow stays in the task.
    /// </summary>
    public void SetInfoUsuario(string clientIP, int clientPort, int MDIThreadId, string user, string userFullName,
                                 string email, string idFluigIdentity)
    {
      try
      {
        var request = new LSSetInfoLS001Request
        {
          User = new VALRELIN.Licence.LSCloud.User
          {
            id = user,
            name = userFullName,
            mail = email,
            idIdentity = idFluigIdentity
          }
        };

        WriteTrace(nameof(SetInfoUsuario), "LS001", "JSON:" + JsonConvert.SerializeObject(request), MDIThreadId, MDIThreadId);

        Task.Run(() =>
        {
          // Envia informação ao LS
          using (var client = GetLSClient(clientIP, clientPort, MDIThreadId, MDIThreadId, SOLRITRAContextManager.Principal.Identity.Name))
          {
            try
            {
              client.LSSetInfo<LSSetInfoLS001Request>(request);
            }
            catch (Exception ex)
            {
              WriteTrace(nameof(SetInfoUsuario), "Error", ex.Message, MDIThreadId, MDIThreadId);
              throw;
            }
          }
        });
      }
      catch (Exception ex)
      {
        WriteTrace(nameof(SetInfoUsuario), "ERRO", ex.ToString(), MDIThreadId,
            MDIThreadId);
      }
    }

    /// <summary>
    /// VALRELIN Analytics - envia ao licence server as métricas da execução de uma rotina
    /// </summary>
    public void SetInfoRotina(string clientIP, int clientPort, int MDIThreadId, int coligada, string usuario,
                              int slotId, string actionName, List<SOLRITRALicenceMetric> metrics)
    {
      try
      {

        // The buffer key is LS006 plus the licence-server IP and port, so records meant for
        // different servers are kept apart.
        var cacheKey = string.Join("_", "LS006", ServerIp, ServerPort);

        // The first caller for a key creates an empty list and stores it; later callers add to
        // that stored list.
        List<InfoUse> ls006Data = ls006Cache.Get<List<InfoUse>>(cacheKey);
        if (ls006Data == null)
        {
          ls006Data = new List<InfoUse>();
          ls006Cache.Put(cacheKey, ls006Data);
        }

        // The watch starts with the first record for a key, so a fresh buffer waits the full
        // interval unless another trigger fires.
        Stopwatch ls006Frequency = ls006StopwatchCache.Get<Stopwatch>(cacheKey);
        if (ls006Frequency == null)
        {
          ls006Frequency = Stopwatch.StartNew();
          ls006StopwatchCache.Put(cacheKey, ls006Frequency);
        }

        // Company data is looked up per record, usually from DBDataCache, and supplies the
        // record's FederalId.
        ColigadaInfo coligadaInfo = GetColigadaInfo(coligada);

        // Each record is stamped in UTC when it is buffered, not when the batch is sent.
        var ls006 = new InfoUse
        {
          FederalId = coligadaInfo.FederalId,
          ModuleId = slotId.ToString(),
          UserId = usuario,
          Routine = actionName,
          ERPVersion = SOLRITRAVersion.CorporeVersion,
          Date = DateTime.UtcNow.ToString("yyyyMMdd"),
          Time = DateTime.UtcNow.ToString("HH:mm:ss"),
          Metrics = metrics
        };

        LSSetInfoLS006Request request = null;
        List<InfoUse> messages = null;

        WriteTrace(nameof(SetInfoRotina), "LS006_Local", "JSON:" + JsonConvert.SerializeObject(ls006), MDIThreadId, MDIThreadId);

        // Add and the flush check run under the shared lock, so no Add can fall between the copy
        // and the Clear. A flush happens when 10 minutes have passed since the last flush, when
        // 1000 records are waiting, or when the broker runs as slave, in which case every call
        // sends its record at once. ToList copies the batch, so clearing the buffer does not empty
        // the list about to be sent.
        lock (lockObject)
        {
          ls006Data.Add(ls006);
          if (ls006Frequency.Elapsed >= TimeSpan.FromMinutes(DEFAULT_MINUTES_TO_SEND_LS006) || ls006Data.Count >= 1000
            || SOLRITRABroker.IsSlave)
          {
            messages = ls006Data.ToList();
            ls006Data.Clear();
            ls006Frequency.Restart();
          }
        }

        // messages stays null when no flush happened; null?.Count > 0 is then false and nothing is
        // sent.
        if (messages?.Count > 0)
        {
          request = new LSSetInfoLS006Request { InfoUse = messages };

          WriteTrace(nameof(SetInfoRotina), "LS006", "JSON:" + JsonConvert.SerializeObject(request), MDIThreadId, MDIThreadId);

          // The batch is sent on a background task. If that send fails, the records are only
          // traced and are not put back into the buffer.
          Task.Run(() =>
          {
            // Envia informação ao LS
            using (var client = GetLSClient(clientIP, clientPort, MDIThreadId, MDIThreadId, SOLRITRAContextManager.Principal.Identity.Name))
            {
              try
              {
                client.LSSetInfo<LSSetInfoLS006Request>(request);
              }
              catch (Exception ex)
              {
                WriteTrace(nameof(SetInfoRotina), "Error", ex.Message, MDIThreadId, MDIThreadId);
                throw;
              }
            }
          });
        }
      }
      catch (Exception ex)
      {
        // Every exception raised while building or buffering a record is traced and swallowed, so
        // usage reporting does not fail the caller's routine.
        WriteTrace(nameof(SetInfoRotina), "ERRO", ex.ToString(), MDIThreadId,
            MDIThreadId);
      }
    }

    /// <summary>
    /// Same batching as SetInfoRotina, but with the richer InfoUse_V2 record and its own buffer key
    /// LS006_Services. There is no slave-broker trigger, so only the 10-minute and 1000-record
    /// limits flush it. Client address, thread ids, user and company all come from licenseInfo.
    /// </summary>
    public void SetInfoRotinaForServices(SOLRITRAIgnorableLicenseInfo licenseInfo)
    {
      try
      {

        var cacheKey = string.Join("_", "LS006_Services", ServerIp, ServerPort);

        List<InfoUse_V2> ls006Data = ls006Cache.Get<List<InfoUse_V2>>(cacheKey);
        if (ls006Data == null)
        {
          ls006Data = new List<InfoUse_V2>();
          ls006Cache.Put(cacheKey, ls006Data);
        }

        Stopwatch ls006Frequency = ls006StopwatchCache.Get<Stopwatch>(cacheKey);
        if (ls006Frequency == null)
        {
          ls006Frequency = Stopwatch.StartNew();
          ls006StopwatchCache.Put(cacheKey, ls006Frequency);
        }

        ColigadaInfo coligadaInfo = GetColigadaInfo(licenseInfo.CodColigada);

        var ls006 = new InfoUse_V2
        {
          FederalId = coligadaInfo.FederalId,
          ModuleId = licenseInfo.Slot.ToString(),
          UserId = licenseInfo.User,
          Routine = licenseInfo.Routine,
          ERPVersion = SOLRITRAVersion.CorporeVersion,
          Date = DateTime.UtcNow.ToString("yyyyMMdd"),
          Time = DateTime.UtcNow.ToString("HH:mm:ss"),
          ClientIP = licenseInfo.ClientIp,
          ConnectionType = licenseInfo.ConnectionType,
          SlotId = licenseInfo.Slot,
          MainThreadId = licenseInfo.MDIThreadId,
          ThreadId = licenseInfo.ThreadId,
          LapTime = (DateTime.UtcNow - licenseInfo.LastActivity).Milliseconds
        };

        LSSetInfoLS006Request_V2 request = null;
        List<InfoUse_V2> messages = null;

        WriteTrace(nameof(SetInfoRotina), "LS006_Local", "JSON:" + JsonConvert.SerializeObject(ls006), licenseInfo.MDIThreadId, licenseInfo.ThreadId);

        lock (lockObject)
        {
          ls006Data.Add(ls006);
          // Same lock and limits as SetInfoRotina; the lock is shared, so the two buffers never
          // flush at the same moment.
          if (ls006Frequency.Elapsed >= TimeSpan.FromMinutes(DEFAULT_MINUTES_TO_SEND_LS006) || ls006Data.Count >= 1000)
          {
            messages = ls006Data.ToList();
            ls006Data.Clear();
            ls006Frequency.Restart();
          }
        }

        if (messages?.Count > 0)
        {
          // Sent with the V2 request type; traces still use the SetInfoRotina name.
          request = new LSSetInfoLS006Request_V2 { InfoUse = messages };

          WriteTrace(nameof(SetInfoRotina), "LS006", "JSON:" + JsonConvert.SerializeObject(request), licenseInfo.MDIThreadId, licenseInfo.ThreadId);

          Task.Run(() =>
          {
            // Envia informação ao LS
            using (var client = GetLSClient(licenseInfo.ClientIp, licenseInfo.ClientPort, licenseInfo.MDIThreadId, licenseInfo.ThreadId, SOLRITRAContextManager.Principal.Identity.Name))
            {
              try
              {
                client.LSSetInfo<LSSetInfoLS006Request_V2>(request);
              }
              catch (Exception ex)
              {
                WriteTrace(nameof(SetInfoRotina), "Error", ex.Message, licenseInfo.MDIThreadId, licenseInfo.ThreadId);
                throw;
              }
            }
          });
        }
      }
      catch (Exception ex)
      {
        WriteTrace(nameof(SetInfoRotina), "ERRO", ex.ToString(), licenseInfo.MDIThreadId,
            licenseInfo.ThreadId);
      }
    }

    /// <inheritdoc />
    public string GetValrelinId(string clientIP, int clientPort, int MDIThreadId)
    {
      var baseDados = $"SIP:{ServerIp}, SP:{ServerPort}, CIP:{clientIP}, CP:{clientPort}, MDIThreadId:{MDIThreadId}";
      WriteTrace(nameof(GetValrelinId), "Request", baseDados, MDIThreadId, MDIThreadId);

      string result = string.Empty;

      using (ILSCloudClient client = GetLSClient(clientIP, clientPort, MDIThreadId, MDIThreadId, SOLRITRAContextManager.Principal.Identity.Name))
      {
        var request = new LSGetInfoRequest
        {
          method = "getValrelinID",
        };

        try
        {
          result = client.LSGetInfo(request);
        }
        catch (Exception ex)
        {
          WriteTrace(nameof(GetValrelinId), "Error", ex.Message, MDIThreadId, MDIThreadId);
          throw;
        }
      }

      WriteTrace(nameof(GetValrelinId), "Response", baseDados + ", Response: " + result, MDIThreadId, MDIThreadId);

      return result;
    }

    /// <summary>
    /// Interface para cliente :
    /// Retorno de ActivationToken e LocalId
    /// </summary>
    /// <returns>dto com informações de ActivationToken e LocalId</returns>
    public SOLRITRALicenseInfoTokenDTO GetInfoToken()
    {
      // Reads the three values from SOLRITRALicence locally; no licence-server request is made
      // here.
      SOLRITRALicenseInfoTokenDTO retorno = new SOLRITRALicenseInfoTokenDTO
      {
        ActivationToken = SOLRITRALicence.GetActivationToken(),
        LocalId = SOLRITRALicence.GetLocalId(),
        ValrelinId = SOLRITRALicence.GetValrelinId()
      };

      return retorno;
    }

    /// <summary>
    /// Unlike most methods in this class, a failure here is traced and swallowed and the method
    /// returns an empty string. Callers see empty text when the token was not obtained.
    /// </summary>
    public string GetActivationToken(string clientIP, int clientPort, int MDIThreadId)
    {

      var baseDados = $"SIP:{ServerIp}, SP:{ServerPort}, CIP:{clientIP}, CP:{clientPort}, MDIThreadId:{MDIThreadId}";
      WriteTrace(nameof(GetActivationToken), "Request", baseDados, MDIThreadId, MDIThreadId);

      string result = string.Empty;

      using (ILSCloudClient client = GetLSClient(clientIP, clientPort, MDIThreadId, MDIThreadId, SOLRITRAContextManager.Principal.Identity.Name))
      {
        var request = new LSGetInfoRequest
        {
          method = "activationToken",
        };

        try
        {
          result = client.LSGetActivationToken(request);
        }
        catch (Exception ex)
        {
          WriteTrace(nameof(GetActivationToken), "Error", ex.Message, MDIThreadId, MDIThreadId);
        }
      }

      WriteTrace(nameof(GetActivationToken), "Response", baseDados + ", Response: " + result, MDIThreadId, MDIThreadId);

      return result;
    }

    /// <summary>
    /// Same swallow-and-return-empty handling as GetActivationToken, but fetched through getInfo
    /// with the information key LocalId.
    /// </summary>
    public string GetLocalId(string clientIP, int clientPort, int MDIThreadId)
    {

      var baseDados = $"SIP:{ServerIp}, SP:{ServerPort}, CIP:{clientIP}, CP:{clientPort}, MDIThreadId:{MDIThreadId}";
      WriteTrace(nameof(GetLocalId), "Request", baseDados, MDIThreadId, MDIThreadId);

      string result = string.Empty;

      using (ILSCloudClient client = GetLSClient(clientIP, clientPort, MDIThreadId, MDIThreadId, SOLRITRAContextManager.Principal.Identity.Name))
      {
        var request = new LSGetInfoRequest
        {
          method = "getInfo",
          information = "LocalId",
        };

        try
        {
          result = client.LSGetInfo(request);
        }
        catch (Exception ex)
        {
          WriteTrace(nameof(GetLocalId), "Error", ex.Message, MDIThreadId, MDIThreadId);
        }
      }

      WriteTrace(nameof(GetLocalId), "Response", baseDados + ", Response: " + result, MDIThreadId, MDIThreadId);

      return result;
    }

    /// <summary>
    /// Logs in as a service for the alias before reading the id from SOLRITRALicence, and disposes
    /// the login server first. An exception from LoginAsService ends the method before the id is
    /// read.
    /// </summary>
    public string GetValrelinId(string aliasName)
    {
      using (IRMSLoginServer loginServer = SOLRITRABroker.CreateServer<IRMSLoginServer>("SOLRITRALoginServer"))
      {
        loginServer.LoginAsService(aliasName, string.Empty);
      }
      return SOLRITRALicence.GetValrelinId();
    }

    /// <summary>
    /// Returns the server's contract date; failures are traced and rethrown, and no default date is
    /// produced.
    /// </summary>
    public DateTime GetContractDate(string clientIP, int clientPort, int MDIThreadId)
    {
      var baseDados = $"SIP:{ServerIp}, SP:{ServerPort}, CIP:{clientIP}, CP:{clientPort}, MDIThreadId:{MDIThreadId}";
      WriteTrace(nameof(GetContractDate), "Request", baseDados, MDIThreadId, MDIThreadId);

      DateTime contractDate;

      using (ILSCloudClient client = GetLSClient(clientIP, clientPort, MDIThreadId, MDIThreadId, SOLRITRAContextManager.Principal.Identity.Name))
      {
        try
        {
          contractDate = client.LSGetContractDate();
        }
        catch (Exception ex)
        {
          WriteTrace(nameof(GetContractDate), "Error", ex.Message, MDIThreadId, MDIThreadId, null);
          throw;
        }
      }

      WriteTrace(nameof(GetContractDate), "Response", baseDados + ", Response: " + contractDate.ToString(), MDIThreadId, MDIThreadId);

      return contractDate;
    }

    /// <summary>
    /// Retorna informações do conselho regional do técnico responsável da cl para uma uf
    /// </summary>
    public SOLRITRACsrtInfo GetCSRT(string clientIP, int clientPort, int MDIThreadId, string uf)
    {
      // The raw reply is traced before deserialising, so a malformed reply still shows up in the
      // log.
      var logData = $"SIP:{ServerIp}, SP:{ServerPort}, CIP:{clientIP}, CP:{clientPort}, MDIThreadId:{MDIThreadId}";
      WriteTrace(nameof(GetCSRT), "Request", logData, MDIThreadId, MDIThreadId);

      using (ILSCloudClient client = GetLSClient(clientIP, clientPort, MDIThreadId, MDIThreadId, SOLRITRAContextManager.Principal.Identity.Name))
      {
        try
        {
          var response = client.LSGetCSRT(uf);
          WriteTrace(nameof(GetCSRT), "Response", logData + ", Response: " + response, MDIThreadId, MDIThreadId);
          var csrt = JsonConvert.DeserializeObject<LSgetCSRTResponse>(response);
          // A non-null error object becomes a SOLRITRACsrtInfo carrying the error code and
          // Portuguese description instead of an exception. Other failures, including JSON errors,
          // go to the catch and are rethrown.
          if (csrt.error != null)
          {
            return new SOLRITRACsrtInfo(new SOLRITRALicenseError(csrt.error.errorCode, csrt.error.description.pt));
          }

          return new SOLRITRACsrtInfo
          {
            Cnpj = csrt.cnpj,
            Contact = csrt.contact,
            Mail = csrt.mail,
            Phone = csrt.phone,
            Csrt = csrt.csrt,
            IdCsrt = csrt.idcsrt
          };
        }
        catch (Exception ex)
        {
          WriteTrace(nameof(GetCSRT), "Error", ex.Message, MDIThreadId, MDIThreadId);
          throw;
        }
      }
    }

    /// <summary>
    /// Solicita informações do SMS ao Licence Server
    /// </summary>
    public string GetInfoSMSVersion(string clientIP, int clientPort, int MDIThreadId)
    {
      // Same getInfo pattern with the information key SMSVersion; the reply is returned as text.
      var baseDados = $"SIP:{ServerIp}, SP:{ServerPort}, CIP:{clientIP}, CP:{clientPort}, MDIThreadId:{MDIThreadId}";
      WriteTrace(nameof(GetInfoSMSVersion), "Request", baseDados, MDIThreadId, MDIThreadId);

      string result = string.Empty;

      using (var client = GetLSClient(clientIP, clientPort, MDIThreadId, MDIThreadId, SOLRITRAContextManager.Principal.Identity.Name))
      {
        var request = new LSGetInfoRequest
        {
          method = "getInfo",
          information = "SMSVersion"
        };

        try
        {
          result = client.LSGetInfo(request);
        }
        catch (Exception ex)
        {
          WriteTrace(nameof(GetInfoSMSVersion), "Error", ex.Message, MDIThreadId, MDIThreadId);
          throw;
        }
      }

      WriteTrace(nameof(GetInfoSMSVersion), "Response", baseDados + ", Response: " + Convert.ToString(result),
          MDIThreadId, MDIThreadId);

      return result;
    }

    /// <summary>
    /// Retorna o tipo de configuração da contingência.
    /// </summary>
    public SOLRITRAContingencyProviderType GetContingencyProviderType() => SOLRITRAContingencyProviderType.None;

    #endregion

    #region Métodos protegidos: RMSlicenseServerCloud

    /// <summary>
    /// Override do método InitServer
    /// </summary>
    protected override void InitServer()
    {
      // The two DBS flags are set after base.InitServer, so every call, including the repeated
      // ones from GetColigadaInfo, GetDatabaseInfo and GetEnvironmentInfo, leaves them set for the
      // raw queries that follow.
      base.InitServer();

      DBS.SkipSchemaFromProvider = true;
      DBS.SkipParser = true;
    }

    #endregion

    #region Métodos públicos

    /// <summary>
    /// Delegates to SOLRITRALicenceServer through a server the broker creates and that is disposed
    /// after the call. RenewLicense divides this value to space its retries.
    /// </summary>
    public int GetRenewInterval()
    {
      using (IRMSLicenceServer licenceServer = SOLRITRABroker.CreateServer<IRMSLicenceServer>("SOLRITRALicenceServer"))
      {
        return licenceServer.GetRenewInterval();
      }
    }

    /// <summary>
    /// Recupera as informações de endereço do licence server
    /// </summary>
    public void LoadLicenceServerAddress(out string serverIp, out int serverPort)
    {
      // Both out values come straight from SOLRITRALicenceServer; ServerIp and ServerPort in this
      // class still read CachedGParams.
      using (IRMSLicenceServer licenceServer = SOLRITRABroker.CreateServer<IRMSLicenceServer>("SOLRITRALicenceServer"))
      {
        licenceServer.LoadLicenceServerAddress(out serverIp, out serverPort);
      }
    }

    /// <summary>
    /// Save as informações de endereço do licence server
    /// </summary>
    public void SaveLicenceServerAddress(string serverIp, int serverPort)
    {
      // Writes through a broker-created SOLRITRALicenceServer that is disposed after the call.
      using (IRMSLicenceServer licenceServer = SOLRITRABroker.CreateServer<IRMSLicenceServer>("SOLRITRALicenceServer"))
      {
        licenceServer.SaveLicenceServerAddress(serverIp, serverPort);
      }
    }
    #endregion
    #region Métodos privados/auxiliares

    /// <summary>
    /// Opens an LSCloudClientSocket directly for the given address, without a credential, instead
    /// of going through GetLSClient. Negative replies become a
    /// SOLRITRALicenseServerConnectionException carrying the code, and zero or positive values are
    /// returned.
    /// </summary>
    private int InternalGetVersion(string clientIP, int clientPort, int MDIThreadId, string serverIp, int serverPort)
    {
      var baseDados = $"SIP:{ServerIp}, SP:{ServerPort}, CIP:{clientIP}, CP:{clientPort}, MDIThreadId:{MDIThreadId}";
      WriteTrace(nameof(GetVersion), "Request", baseDados, MDIThreadId, MDIThreadId);

      int result = 0;
      using (ILSCloudClient client = new LSCloudClientSocket(serverIp, serverPort, clientIP, clientPort, MDIThreadId, MDIThreadId,
        SOLRITRAContextManager.Principal.Identity.Name, null))
      {
        try
        {
          result = client.LSGetVersion();
        }
        catch (Exception ex)
        {
          WriteTrace(nameof(GetVersion), "Error", ex.Message, MDIThreadId, MDIThreadId);
          throw;
        }
      }

      WriteTrace(nameof(GetVersion), "Response", baseDados + ", Response: " + Convert.ToString(result), MDIThreadId, MDIThreadId);

      if (result < 0)
      {
        // The generic message is formatted with the negative code; for example, -3 is placed into
        // the SLibLSUnableToCheckVersion text.
        string message = string.Format(Resources.SLibLSUnableToCheckVersion, result);
        // InformationMismatchProgramVsLicense gets the dedicated SLibLSDataDivergente text
        // instead; the code itself still travels in the exception.
        if (result == (int)SOLRITRALicenseError.Error.InformationMismatchProgramVsLicense)
        {
          message = Resources.SLibLSDataDivergente;
        }

        throw new SOLRITRALicenseServerConnectionException(result, message);
      }

      return result;
    }

    /// <summary>
    /// Returns the company used in licence requests, checking the cache first and then the
    /// database. A cached entry counts only if its FederalId is not blank. A DbException is traced
    /// and answered with a fixed record (code 0) that is not cached, so the query runs again next
    /// time. Only Rows[0] is read, and an empty table throws IndexOutOfRangeException, which is not
    /// caught here.
    /// </summary>
    private ColigadaInfo GetColigadaInfo(int codColigada)
    {
      // The key includes ConnectionId, so each connection caches its own copy; company 1 is stored
      // under COLIGADAINFO_<connection>_1.
      var cacheKey = string.Join("_", "COLIGADAINFO", SOLRITRAContextManager.Principal.ConnectionId, SOLRITRAConvert.ToString(codColigada));

      ColigadaInfo cachedItem = DBDataCache.Get<ColigadaInfo>(cacheKey);
      if (!string.IsNullOrWhiteSpace(cachedItem.FederalId))
        return cachedItem;

      try
      {
        // Runs InitServer so DBS is ready with its flags before the raw query.
        InitServer();

        // Picks the ROWNUM form for Oracle and the TOP 1 form for every other database type.
        var queryColigada = DBS.IsOracle ? QueryGetColigadaOracle : QueryGetColigadaDefault;
        DataTable coligada = DBS.QuerySelectUnSec("GCOLIGADA", queryColigada, new object[] { codColigada });

        // FederalId drops '.', '/' and '-', so a formatted 12.345.678/0001-90 becomes
        // 12345678000190. CGC is read with ToString, and the other columns go through
        // SOLRITRAConvert.
        var result = new ColigadaInfo
        {
          CodColigada = codColigada,
          FederalId = coligada.Rows[0]["CGC"].ToString().Replace(".", "").Replace("/", "").Replace("-", ""),
          Nome = SOLRITRAConvert.ToString(coligada.Rows[0]["NOME"]),
          NomeFantasia = SOLRITRAConvert.ToString(coligada.Rows[0]["NOMEFANTASIA"]),
          Pais = SOLRITRAConvert.ToString(coligada.Rows[0]["PAIS"]),
        };

        // Stored only after a successful read, and kept for the cache's 24 hours.
        DBDataCache.Put(cacheKey, result);

        return result;
      }
      catch (System.Data.Common.DbException ex)
      {
        WriteTrace(nameof(GetColigadaInfo), "ERRO", $"ErrorCode: {ex.ErrorCode} | {ex}", 0, 0);
        return new ColigadaInfo { CodColigada = 0, FederalId = "11111111111111" };
      }
    }

    /// <summary>
    /// Returns the database name and size in GB, used in the licence request and in LS007.
    /// InitServer runs before the cache check. Only a non-blank name counts as a cache hit, and
    /// only a result built from a row is stored.
    /// </summary>
    private DatabaseInfo GetDatabaseInfo()
    {
      InitServer();

      // Keyed by the hash of the connection string, so callers using the same connection string
      // share one entry.
      var cacheKey = string.Join("_", "DATABASEINFO", SOLRITRAContextManager.Principal.ConnectionString.GetHashCode());

      var cachedItem = DBDataCache.Get<DatabaseInfo>(cacheKey);
      if (!string.IsNullOrWhiteSpace(cachedItem?.database))
        return cachedItem;

      // SQL Server variant: sp_helpdb lists every database with sizes such as "2048.00 MB". The
      // row for the current database is converted to GB, so 2048.00 / 1024.0 = 2.00. On Azure the
      // procedure is skipped, the table variable stays empty and no row comes back.
      var dbInfoQuery = @"DECLARE @SPACEUSED TABLE (
            DBNAME VARCHAR(255), 
            DBSIZE VARCHAR(255), 
            DBOWNER VARCHAR(255), 
            DBIDE VARCHAR(255), 
            DBCREATED VARCHAR(255),
            DBSTATUS VARCHAR(MAX),
	          DBCOMPAT VARCHAR(255))

          IF NOT EXISTS(SELECT 1 WHERE @@VERSION LIKE '%AZURE%')
            INSERT INTO @SPACEUSED EXEC SP_HELPDB

          SELECT DBNAME, CONVERT(DECIMAL(15,2), REPLACE(DBSIZE, ' MB', '')) / 1024.0 DBSIZE
          FROM @SPACEUSED
          WHERE DBNAME = DB_NAME()";

      if (DBS.IsOracle)
      {
        // Oracle variant: returns the instance name and the data, temp, redo and control file
        // sizes summed in GB, rounded to 2 places. Only the temp sum is wrapped in NVL.
        dbInfoQuery = @"SELECT 
                SYS_CONTEXT('USERENV', 'INSTANCE_NAME') DBNAME,
                ROUND(
                  (SELECT SUM(BYTES) / 1024 / 1024 / 1024 DATA_SIZE FROM DBA_DATA_FILES) +
                  (SELECT NVL(SUM(BYTES), 0) / 1024 / 1024 / 1024 TEMP_SIZE FROM DBA_TEMP_FILES) +
                  (SELECT SUM(BYTES) / 1024 / 1024 / 1024 REDO_SIZE FROM SYS.V_$LOG) +
                  (SELECT SUM(BLOCK_SIZE * FILE_SIZE_BLKS) / 1024 / 1024 / 1024 CONTROLFILE_SIZE FROM V$CONTROLFILE)
                ,2) DBSIZE
              FROM DUAL";
      }
      DataTable dbinfo = null;

      try
      {
        dbinfo = DBS.QuerySelectUnSec("DATAINFO", dbInfoQuery);
      }
      catch (System.Data.Common.DbException ex)
      {
        WriteTrace(nameof(GetDatabaseInfo), "ERRO", $"ErrorCode: {ex.ErrorCode} | {ex}", 0, 0);
        // On a DbException it returns an empty name and size 0 without caching, so the next call
        // queries again.
        return new DatabaseInfo { database = string.Empty, size = 0 };
      }

      var result = new DatabaseInfo();
      if (dbinfo.Rows.Count > 0)
      {
        result.database = SOLRITRAConvert.ToString(dbinfo.Rows[0]["DBNAME"]);
        result.size = SOLRITRAConvert.ToDouble(dbinfo.Rows[0]["DBSIZE"]);

        DBDataCache.Put(cacheKey, result);

        return result;
      }

      // With no row, as on Azure, a DatabaseInfo with default fields is returned and not cached.
      return result;
    }

    /// <summary>
    /// Creates a separate GParams module object, gives it this server's DBS, and converts its
    /// cached Environment setting to an int for the LS003 payload.
    /// </summary>
    private int GetEnvironmentInfo()
    {
      InitServer();

      var gparams = SOLRITRABroker.CreateObject<IGParamsModule>("GPARAMSModule");
      IRMSModuleExtensionMethods.SetDbServices(gparams, DBS, null);
      var environmentType = SOLRITRAConvert.ToInt32(gparams.CachedGParams.Environment);

      return environmentType;
    }

    #region Pendents

    /// <summary>
    /// LS000
    /// </summary>
    private void ProcessPendentLS000(SOLRITRALicenseInfo result, Pendent p)
    {
      result.WarningForPendentLS000 = p.message.pt;
    }

    /// <summary>
    /// LS002
    /// </summary>
    private void ProcessPendentLS002(string clientIP, int clientPort, int MDIThreadId, byte[] credential, ColigadaInfo coligadaInfo)
    {
      // Builds the LS002 company payload. The federal id fills both id and federalid, cnae is sent
      // empty, and paisloc is the three-letter ISO region for the company's country name, or null
      // when the name is not recognised. The payload is sent on a background task with the
      // licence's credential, and a failure while building it is traced and swallowed.
      try
      {
        var request = new LSSetInfoLS002Request
        {
          Company = new VALRELIN.Licence.LSCloud.Company
          {
            id = coligadaInfo.FederalId,
            federalid = coligadaInfo.FederalId,
            name = coligadaInfo.Nome,
            alias = coligadaInfo.NomeFantasia,
            cnae = string.Empty,
            paisloc = LocalizationInfo.GetByContryName(coligadaInfo.Pais)?.Region?.ThreeLetterISORegionName
          }
        };

        WriteTrace("SetInfo", "LS002", "JSON:" + JsonConvert.SerializeObject(request), MDIThreadId, MDIThreadId);

        Task.Run(() =>
        {
          // Envia informação ao LS
          using (var client = GetLSClient(clientIP, clientPort, MDIThreadId, MDIThreadId, SOLRITRAContextManager.Principal.Identity.Name, credential))
          {
            try
            {
              client.LSSetInfo<LSSetInfoLS002Request>(request);
            }
            catch (Exception ex)
            {
              WriteTrace("SetInfo", "Error", ex.Message, MDIThreadId, MDIThreadId);
              throw;
            }
          }
        });
      }
      catch (Exception ex)
      {
        WriteTrace("SetInfo", "ERRO", ex.ToString(), MDIThreadId,
            MDIThreadId);
      }
    }

    /// <summary>
    /// LS003
    /// </summary>
    private void ProcessPendentLS003(string clientIP, int clientPort, int MDIThreadId, byte[] credential,
                                    SOLRITRAHardwareInfo workstationInfo, string clientIp)
    {
      // Collects application-server hardware, the DBMS type, version and environment, the
      // workstation data sent by the client, product-line versions, and extra content from the
      // product-line server, then sends them as LS003 on a background task. The application-server
      // version is reused as dbScriptVersion. Every step up to queuing, including the
      // extra-content call, is inside the try, so a failure there drops this LS003 with only an
      // ERRO trace.
      try
      {
        string applicationServerVersion = SOLRITRAVersion.GetCompleteVersion();
        string fwVersion = SOLRITRAVersion.GetLibVersion();
        int environment = GetEnvironmentInfo();
        string productLineExtraContent = string.Empty;

        using (GARMEREL.Lib.LicenseServer.IRMSProductLineExtraContent productLineExtraContentServer = SOLRITRABroker.CreateServer<GARMEREL.Lib.LicenseServer.IRMSProductLineExtraContent>(
          "SOLRITRAProductLineExtraContentServer"))
        {
          // The extra content comes from a broker-created SOLRITRAProductLineExtraContentServer
          // that is disposed right after the call.
          productLineExtraContent = productLineExtraContentServer.GetProductLineExtraContent();
        }

        var request = new LSSetInfoLS003Request
        {
          applicationServer = new AppServerInfo
          {
            clock = SOLRITRAHardwareInfo.Instance.ClockSpeed,
            core = SOLRITRAHardwareInfo.Instance.NumberOfCores,
            idioma = SOLRITRAHardwareInfo.Instance.OperationSystemLanguage,
            ipaddress = SOLRITRANetUtils.GetFirstIpv4Ip(),
            memory = SOLRITRAHardwareInfo.Instance.Memory,
            operationSystem = SOLRITRAHardwareInfo.Instance.OperationSystem,
            processor = SOLRITRAHardwareInfo.Instance.NumberOfProcessors,
            processorModel = SOLRITRAHardwareInfo.Instance.ProcessorModel
          },
          dbms = new DBMSInfo
          {
            database = DBS.DatabaseType.ToString(),
            version = DBS.Connection.ServerVersion,
            environment = environment
          },
          workstation = new WorkstationInfo
          {
            browse = workstationInfo.UserAgent,
            clock = workstationInfo.ClockSpeed,
            core = workstationInfo.NumberOfCores,
            idioma = workstationInfo.OperationSystemLanguage,
            ipaddress = clientIp,
            memory = workstationInfo.Memory,
            operationSystem = workstationInfo.OperationSystem,
            processor = workstationInfo.NumberOfProcessors,
            processorModel = workstationInfo.ProcessorModel
          },
          productLineInfo = new ProductLineInfo
          {
            appSrvVersion = applicationServerVersion,
            boVersion = SOLRITRAVersion.CorporeVersion,
            dbScriptVersion = applicationServerVersion,
            fwVersion = fwVersion,
            boCommit = SOLRITRAVersion.GetCompleteVersionWithDG()
          },
          ExtraContent = productLineExtraContent
        };

        // The full payload, including hardware and version data, is traced before it is queued.
        WriteTrace("SetInfo", "LS003", "JSON:" + JsonConvert.SerializeObject(request), MDIThreadId, MDIThreadId);

        Task.Run(() =>
        {
          // Envia informação ao LS
          using (var client = GetLSClient(clientIP, clientPort, MDIThreadId, MDIThreadId, SOLRITRAContextManager.Principal.Identity.Name, credential))
          {
            try
            {
              client.LSSetInfo<LSSetInfoLS003Request>(request);
            }
            catch (Exception ex)
            {
              WriteTrace("SetInfo", "Error", ex.Message, MDIThreadId, MDIThreadId);
              throw;
            }
          }
        });
      }
      catch (Exception ex)
      {
        WriteTrace("SetInfo", "ERRO", ex.ToString(), MDIThreadId,
            MDIThreadId);
      }
    }

    /// <summary>
    /// LS007
    /// </summary>
    private void ProcessPendentLS007(string clientIP, int clientPort, int MDIThreadId)
    {
      // Sends the database info as a one-element list. GetDatabaseInfo returns an empty record on
      // a database error instead of throwing, so this can report an empty name and size 0.
      try
      {
        var dbinfo = GetDatabaseInfo();

        var request = new LSSetInfoLS007Request
        {
          databaseInfo = new List<DatabaseInfo> { dbinfo }
        };

        WriteTrace("SetInfo", "LS007", "JSON:" + JsonConvert.SerializeObject(request), MDIThreadId, MDIThreadId, null);

        Task.Run(() =>
        {
          // Envia informação ao LS
          using (var client = GetLSClient(clientIP, clientPort, MDIThreadId, MDIThreadId, SOLRITRAContextManager.Principal.Identity.Name))
          {
            try
            {
              client.LSSetInfo<LSSetInfoLS007Request>(request);
            }
            catch (Exception ex)
            {
              WriteTrace("SetInfo", "Error", ex.Message, MDIThreadId, MDIThreadId);
              throw;
            }
          }
        });
      }
      catch (Exception ex)
      {
        WriteTrace("SetInfo" + " - LS007", "ERRO", ex.ToString(), MDIThreadId,
          MDIThreadId);
      }
    }
    #endregion
    /// <summary>
    /// Every client except the version check is created here. The broker's RMSLSCloudClientServer
    /// builds it for the configured ServerIp and ServerPort, so the target server cannot be chosen
    /// per call. Callers dispose the returned client with using. A null credential is used for
    /// calls that are not tied to an obtained licence.
    /// </summary>
    private ILSCloudClient GetLSClient(string clientIP, int clientPort, int MDIThreadId, int threadId, string usuario, byte[] credential = null)
    {
      var serverLicense = SOLRITRABroker.CreateServer<IRMSLSCloudClientServer>("RMSLSCloudClientServer");
      return serverLicense.GetLSClient(ServerIp, ServerPort, clientIP, clientPort, MDIThreadId, threadId, usuario, credential);
    }

    /// <summary>
    /// Looks up the logger for the current ConnectionId. If none is stored yet it creates and
    /// stores one; otherwise it forwards all arguments to that logger's WriteTrace. result is an
    /// optional outcome column, such as the sucessful flag of a licence reply.
    /// </summary>
    private void WriteTrace(string methodName, string scope, string dados, int mainThreadId = 0, int threadId = 0, string result = null)
    {
      LicenseInteractionLogger logger = loggerCache.Get<LicenseInteractionLogger>($"{SOLRITRALicenseServerCloud.LOGGER_KEY}_{SOLRITRAContextManager.Principal.ConnectionId}");
      if (logger == null)
        loggerCache.Put($"{SOLRITRALicenseServerCloud.LOGGER_KEY}_{SOLRITRAContextManager.Principal.ConnectionId}", new LicenseInteractionLogger());
      else
        logger.WriteTrace(methodName, scope, dados, mainThreadId, threadId, result);
    }

    #endregion
  }
}
