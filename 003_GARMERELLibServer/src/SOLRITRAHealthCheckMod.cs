/*
 * Runs three health checks behind a WCF service contract: whether the licence version can be read,
 * whether a licence can be taken and given back, and whether the service can log in on a database
 * alias. Each check fills a REST result wrapper, putting success or warning entities in Item with
 * HTTP 200 and error entities in Message with HTTP 500, and its catch blocks turn exceptions into
 * such entries. The private helpers walk an exception's InnerException chain: two copy each
 * level's stack trace into a details list, and one joins the top-frame method names so
 * CheckDatabase can tell which step failed. CheckDatabase depends on ServiceAuthenticate, which
 * logs in as a service and sets or restores the context principal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.ServiceModel;
using GARMEREL.Lib.LicenceServer;
using GARMEREL.Lib.LoginAsService.IService;
using GARMEREL.Lib.Server.Properties;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Callers should read StatusCode first, then Item for FI and FW codes or Message for the
    /// top-level FE codes; FE007 appears only inside detail lists, one entry per stack trace.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRAHealthCheckMod : SOLRITRAModule, IRMSHealthCheckMod
    {
        /// <summary>
        /// Teste de verificação da disponibilidade de resposta da chave de proteção adequada e as configurações de licenciamento estão certas.
        /// </summary>
        /// <returns>Um Rest Api Result com um bool indicando se a licença retornou ou não e a string do retorno da licença</returns>
        public SOLRITRARestApiResultEntity<SOLRITRAHealthCheckMethodCheckLicenseEntity> CheckLicense()
        {
            // Starts empty; every branch below sets Item and StatusCode before the single return.
            SOLRITRARestApiResultEntity<SOLRITRAHealthCheckMethodCheckLicenseEntity> result = new SOLRITRARestApiResultEntity<SOLRITRAHealthCheckMethodCheckLicenseEntity>();
            SOLRITRAHealthCheckMethodCheckLicenseEntity apiResult = null;

            try
            {
                // Reading Version can itself throw SOLRITRALicenseServerConnectionException, which
                // the first catch handles the same way as the throw in the else branch.
                int licence = SOLRITRALicence.Version; //o tratamento de erro está no SOLRITRALicence 

                // The accepted range is 2014 up to 9998, since 9999 itself fails the strict upper
                // bound; for example 2020 gives FI001 with ReturnCode 2020, while -5 or 12000
                // reach the else branch.
                if (licence >= 2014 && licence < 9999) //valores negativos ou superior a 9999 representa um erro do License Server auxiliar
                {
                    apiResult = new SOLRITRAHealthCheckMethodCheckLicenseEntity()
                    {
                        Status = Resources.SOLRITRAHealthCheckMsgLicenseServerAtivo,
                        ReturnCode = licence,
                        Message = new SOLRITRARestApiMessageEntity()
                        {
                            Code = "FI001",
                            Message = Resources.SOLRITRAHealthCheckMsgStatusSucesso,
                            DetailedMessage = Resources.SOLRITRAHealthCheckMsgTesteConexaoLCRealizadoComSucesso
                        }
                    };

                    // A readable version is the only case that reports FI001.
                    result.Item = apiResult;
                    result.StatusCode = HttpStatusCode.OK;
                }
                else
                {
                    // Out-of-range values are rethrown as a connection exception with code -99, so
                    // they share the FW001 warning path below and come back with ReturnCode -99.
                    throw new SOLRITRALicenseServerConnectionException(-99, Resources.SOLRITRAHealthCheckLicenseServerErrorMenos99);
                }
            }
            catch (SOLRITRALicenseServerConnectionException licExp)
            {
                // Connection failures are reported as a warning, not an error: the response stays
                // HTTP 200 and ReturnCode carries the exception's ErrorCode converted to int.
                apiResult = new SOLRITRAHealthCheckMethodCheckLicenseEntity()
                {
                    Status = Resources.SOLRITRAHealthCheckMsgLicenseServerAtivo,
                    ReturnCode = SOLRITRAConvert.ToInt32(licExp.ErrorCode),
                    Message = new SOLRITRARestApiMessageEntity()
                    {
                        Code = "FW001",
                        Message = Resources.SOLRITRAHealthCheckMsgStatusAlerta,
                        DetailedMessage = SOLRITRAExceptionUtils.GetAllInnerExceptionMessages(licExp)
                    }
                };

                // Adds one FE007 detail per level of the exception chain that has a stack trace,
                // outermost first.
                PutInListAllStackTraceMessages(apiResult.Message.Details, licExp);

                result.Item = apiResult;
                result.StatusCode = HttpStatusCode.OK;
            }
            catch (Exception exp)  //erro inesperado
            {
                // Any other exception is also still HTTP 200, but it is marked inactive, with the
                // fixed ReturnCode -10008 and code FW002.
                apiResult = new SOLRITRAHealthCheckMethodCheckLicenseEntity()
                {
                    Status = Resources.SOLRITRAHealthCheckMsgLicenseServerInativo,
                    ReturnCode = -10008,
                    Message = new SOLRITRARestApiMessageEntity()
                    {
                        Code = "FW002",
                        Message = Resources.SOLRITRAHealthCheckMsgStatusAlerta,
                        DetailedMessage = SOLRITRAExceptionUtils.GetAllInnerExceptionMessages(exp)
                    }
                };

                PutInListAllStackTraceMessages(apiResult.Message.Details, exp);

                result.Item = apiResult;
                result.StatusCode = HttpStatusCode.OK;
            }

            return result;
        }

        /// <summary>
        /// Teste para verificar se é possível consumir a licença e a infraestrutura de produtos disponibiliza o serviço.
        /// </summary>
        /// <returns>Um Rest Api Result com um bool indicando se a licença foi consumida com sucesso e a string do retorno da licença</returns>
        public SOLRITRARestApiResultEntity<SOLRITRAHealthCheckMethodConsumeLicenseEntity> ConsumeLicense()
        {
            SOLRITRARestApiResultEntity<SOLRITRAHealthCheckMethodConsumeLicenseEntity> result = new SOLRITRARestApiResultEntity<SOLRITRAHealthCheckMethodConsumeLicenseEntity>();
            SOLRITRARestApiErrorEntity apiError = null;
            SOLRITRAHealthCheckMethodConsumeLicenseEntity apiResult = null;

            try
            {
                // The broker creates the licence server client by name; the using disposes it
                // after both the request and the release have run.
                using (var lcServerCloud = SOLRITRABroker.CreateServer<SOLRITRALicenseServerCloud>("SOLRITRALicenseServerCloud"))
                {
                    // The request is made under the current principal's identity name with the tag
                    // "HealthCheck"; if Principal or its Identity is null, the resulting exception
                    // lands in the catch as FE006.
                    SOLRITRALicenseInfo lic = lcServerCloud.GetLicense("127.0.0.1", 8051, 1, 1, 7005, 0, SOLRITRAContextManager.Principal.Identity.Name, "HealthCheck",
                        SOLRITRAHardwareInfo.Instance, false);

                    // Only a licence without error leads to FI002; its ReturnCode is the licence
                    // Version, read again here.
                    if (!lic.HasError())
                    {
                        apiResult = new SOLRITRAHealthCheckMethodConsumeLicenseEntity()
                        {
                            Status = Resources.SOLRITRAHealthCheckMsgLicencaConsumida,
                            ReturnCode = SOLRITRALicence.Version,
                            Message = new SOLRITRARestApiMessageEntity()
                            {
                                Code = "FI002",
                                Message = Resources.SOLRITRAHealthCheckMsgStatusSucesso,
                                DetailedMessage = Resources.SOLRITRAHealthCheckMsgLicencaConsumidaComSucesso
                            }
                        };

                        result.Item = apiResult;
                        result.StatusCode = HttpStatusCode.OK;

                        // The licence is released with the credential it was issued under, so a
                        // successful check does not keep a licence taken.
                        lcServerCloud.ReleaseLicense("127.0.0.1", 8051, 1, 1, SOLRITRAContextManager.Principal.Identity.Name, lic.Credential);
                    }
                    else
                    {
                        // A server-side error with a non-blank message is a warning, FW003 with
                        // the server's own error code and HTTP 200; an error with no usable
                        // message falls to FE008 with HTTP 500.
                        if (lic.Error != null && !string.IsNullOrWhiteSpace(lic.Error.Message))
                        {
                            apiResult = new SOLRITRAHealthCheckMethodConsumeLicenseEntity()
                            {
                                Status = Resources.SOLRITRAHealthCheckMsgLicencaNaoConsumida,
                                ReturnCode = lic.Error.ErrorCode,
                                Message = new SOLRITRARestApiMessageEntity()
                                {
                                    Code = "FW003",
                                    Message = Resources.SOLRITRAHealthCheckMsgStatusAlerta,
                                    DetailedMessage = lic.Error.Message
                                }
                            };

                            result.Item = apiResult;
                            result.StatusCode = HttpStatusCode.OK;
                        }
                        else
                        {
                            apiError = new SOLRITRARestApiErrorEntity()
                            {
                                Code = "FE008",
                                Message = Resources.SOLRITRAHealthCheckMsgStatusErro,
                                DetailedMessage = Resources.SOLRITRAHealthCheckMsgFalhaConsumirLicenca
                            };

                            result.Message = apiError;
                            result.StatusCode = HttpStatusCode.InternalServerError;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Any exception while creating the client, requesting or releasing ends as FE006
                // with HTTP 500, with the chain's stack traces placed in the error's Details.
                apiError = new SOLRITRARestApiErrorEntity()
                {
                    Code = "FE006",
                    Message = Resources.SOLRITRAHealthCheckMsgStatusErro,
                    DetailedMessage = SOLRITRAExceptionUtils.GetAllInnerExceptionMessages(exp)
                };

                PutInListAllStackTraceErrorMessages(apiError.Details, exp);

                result.Message = apiError;
                result.StatusCode = HttpStatusCode.InternalServerError;
            }

            return result;
        }

        /// <summary>
        /// Teste que verifica a conectividade com a infraestrutura de bancos de dados do produto.
        /// </summary>
        /// <returns>Um Rest Api Result com um bool indicando se a conectividade com o banco de dados está ok e a string do retorno do banco de dados</returns>
        public SOLRITRARestApiResultEntity<SOLRITRAHealthCheckMethodCheckDatabaseEntity> CheckDatabase(string aliasName)
        {
            SOLRITRARestApiResultEntity<SOLRITRAHealthCheckMethodCheckDatabaseEntity> result = new SOLRITRARestApiResultEntity<SOLRITRAHealthCheckMethodCheckDatabaseEntity>();
            SOLRITRARestApiErrorEntity apiError = null;
            SOLRITRAHealthCheckMethodCheckDatabaseEntity apiResult = null;

            try
            {
                //TVAL-65104 - Forçar a autenticação do serviço
                ServiceAuthenticate(aliasName);

                // Reaching this line means ServiceAuthenticate returned without throwing, which
                // counts as the database being reachable (FI003).
                apiResult = new SOLRITRAHealthCheckMethodCheckDatabaseEntity()
                {
                    Status = Resources.SOLRITRAHealthCheckMsgBDAtivo,
                    Message = new SOLRITRARestApiMessageEntity()
                    {
                        Code = "FI003",
                        Message = Resources.SOLRITRAHealthCheckMsgStatusSucesso,
                        DetailedMessage = Resources.SOLRITRAHealthCheckMsgTesteConexaoRealizadoComSucesso
                    }
                };

                result.Item = apiResult;
                result.StatusCode = HttpStatusCode.OK;
            }
            catch (Exception exp)
            {
                // Produces something like "ServiceAuthenticate|GetConnection|": one
                // throwing-method name per level of the chain, each followed by '|'.
                var methodsNamesStacksStr = GetMethodsNamesStacksForCheckDatabaseError(exp);
                //Uma das duas chamas está com erro e sem métodos para stack.
                if (string.IsNullOrEmpty(methodsNamesStacksStr) || MethodsNamesStacksContains(methodsNamesStacksStr, new string[] { "GetConnection", "GetDbAlias"}))
                {
                    // An empty name string (no level had a stack trace) or a failure in
                    // GetConnection or GetDbAlias gives FE009 with HTTP 500; this test runs first,
                    // so a string naming both GetConnection and GetLocale is still FE009.
                    apiError = new SOLRITRARestApiErrorEntity()
                    {
                        Code = "FE009",
                        Message = Resources.SOLRITRAHealthCheckMsgStatusErro,
                        DetailedMessage = SOLRITRAExceptionUtils.GetAllInnerExceptionMessages(exp)
                    };

                    PutInListAllStackTraceErrorMessages(apiError.Details, exp);

                    result.Message = apiError;
                    result.StatusCode = HttpStatusCode.InternalServerError;
                }
                //Resposta de alerta pois ocorreu um erro, mas sem afetar a integridade da aplicação.
                else if (MethodsNamesStacksContains(methodsNamesStacksStr, new string[] {"GetServiceUserLoginInfo","CreateCorporePrincipal","GetLocale"}))
                {
                    // Failures in the login-info, principal-creation or locale steps still report
                    // the database as active, as warning FW004 with HTTP 200 and the stack traces
                    // in the message's Details.
                    apiResult = new SOLRITRAHealthCheckMethodCheckDatabaseEntity()
                    {
                        Status = Resources.SOLRITRAHealthCheckMsgBDAtivo,
                        Message = new SOLRITRARestApiMessageEntity()
                        {
                            Code = "FW004",
                            Message = Resources.SOLRITRAHealthCheckMsgStatusAlerta,
                            DetailedMessage = SOLRITRAExceptionUtils.GetAllInnerExceptionMessages(exp)
                        }
                    };

                    PutInListAllStackTraceMessages(apiResult.Message.Details, exp);

                    result.Item = apiResult;
                    result.StatusCode = HttpStatusCode.OK;
                }
                else
                {
                    // Any failure not matched by either name list is reported as the generic FE006
                    // error.
                    apiError = new SOLRITRARestApiErrorEntity()
                    {
                        Code = "FE006",
                        Message = Resources.SOLRITRAHealthCheckMsgStatusErro,
                        DetailedMessage = SOLRITRAExceptionUtils.GetAllInnerExceptionMessages(exp)
                    };

                    PutInListAllStackTraceErrorMessages(apiError.Details, exp);

                    result.Message = apiError;
                    result.StatusCode = HttpStatusCode.InternalServerError;
                }
            }

            return result;
        }

        /// <summary>
        /// Starts at exp itself, so exp must not be null; levels whose StackTrace is null, such as
        /// an inner exception that was created but never thrown, add nothing.
        /// </summary>
        private void PutInListAllStackTraceMessages(IList<SOLRITRARestApiMessageEntity> list, Exception exp)
        {
            Exception innerExp = exp;

            do
            {
                if (innerExp.StackTrace != null)
                    list.Add(new SOLRITRARestApiMessageEntity()
                    {
                        Code = "FE007",
                        Message = Resources.SOLRITRAHealthCheckMsgStackTrace,
                        DetailedMessage = innerExp.StackTrace
                    });

                innerExp = innerExp.InnerException;

            }
            while (innerExp != null);
        }

        /// <summary>
        /// Same walk as PutInListAllStackTraceMessages, kept separate because this list holds error
        /// entities instead of message entities.
        /// </summary>
        private void PutInListAllStackTraceErrorMessages(IList<SOLRITRARestApiErrorEntity> list, Exception exp)
        {
            Exception innerExp = exp;

            do
            {
                if (innerExp.StackTrace != null)
                    list.Add(new SOLRITRARestApiErrorEntity()
                    {
                        Code = "FE007",
                        Message = Resources.SOLRITRAHealthCheckMsgStackTrace,
                        DetailedMessage = innerExp.StackTrace
                    });

                innerExp = innerExp.InnerException;

            }
            while (innerExp != null);
        }


        /// <summary>
        /// Matching on the name plus '|' requires the name to end a segment, but Contains also
        /// matches a longer name with the same ending, such as "XGetLocale|" for "GetLocale"; it
        /// returns on the first hit, and an empty array gives false.
        /// </summary>
        private bool MethodsNamesStacksContains(string methodsNamesStacksStr, string[] methodsNames)
        {
            foreach (string methodName in methodsNames)
            {
                if (methodsNamesStacksStr.Contains(methodName + '|'))
                    return true;
            }

            return false;
        }


        /// <summary>
        /// Builds the '|'-separated list that CheckDatabase matches against; it returns an empty
        /// string when no level of the chain has a stack trace.
        /// </summary>
        private string GetMethodsNamesStacksForCheckDatabaseError(Exception exp)
        {
            Exception innerExp = exp;

            string result = string.Empty;

            do
            {
                if (innerExp.StackTrace != null)
                {
                    // For a StackTrace built from an exception, frame 0 is the method the
                    // exception was thrown from, so only that one method name per level is taken;
                    // the file information requested by true is not used.
                    System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(innerExp, true);
                    var stackFrame = st.GetFrame(0);
                    result += stackFrame.GetMethod().Name + '|';
                }

                innerExp = innerExp.InnerException;
            }
            while (innerExp != null);

            // Names are ordered from the outermost exception to the innermost.
            return result;
        }

        /// <summary>
        /// Autenticação do serviço via LoginAsService.
        /// </summary>
        /// <param name="aliasName">VALRELIN_RM_11 ou VALRELIN_MASTER</param>
        /// TVAL-65104 - Forçar a autenticação do serviço
        private void ServiceAuthenticate(string aliasName = "")
        {
            // With an empty alias the current alias resolved without a principal is used, both
            // here and in the else branch.
            string alias = aliasName;
            // Unauthenticated calls log in as a service and keep the resulting principal in the
            // context.
            if (!SOLRITRAContextManager.IsAuthenticated())
            {
                if (string.IsNullOrWhiteSpace(alias))
                    alias = SOLRITRAUtils.GetCurrentAliasWithoutPrincipal();

                //AutoDispose: Deixar destruir automaticamente. CorporePrincipal com IsInternal = true --> idealmente CorporePrincipal deve ser destruído. Porém, é limitado
                // no ambiente de execução. Para manter o principal em contexto, o que é feito pelo SetContextData, é preciso de algo permanente. Como o 
                // CorporePrincipal do AD será utilizado para acesso ao ambiente, fica mais seguro em nível de multithreading deixar que o garbage collector
                // decida o momento de destruir o objeto.
                using (IRMSLoginAsServiceModule loginAsServiceModule = SOLRITRABroker.CreateObject<IRMSLoginAsServiceModule>("SOLRITRALoginAsServiceModule"))
                {
                    //1- Servico: Health Check
                    CorporePrincipal principal = loginAsServiceModule.ExecuteService(alias, "RMServices", true);

                    //2- Set de Usuario
                    SOLRITRAContextManager.Principal = principal;
                    // The principal is stored both as Principal and as context data; the using
                    // disposes only the login module, not the principal, as explained above.
                    SOLRITRAContextManager.SetContextData(SOLRITRAContextManager.Principal);
                }
            }
            else
            {
                //Contexto já autenticado: o teste do banco (login do serviço no alias) é feito do mesmo modo, e o contexto de quem chamou volta
                CorporePrincipal principal = SOLRITRAContextManager.GetContextData();
                // The service login still runs here so the database is exercised, and its returned
                // principal is discarded.
                using (IRMSLoginAsServiceModule loginAsServiceModule = SOLRITRABroker.CreateObject<IRMSLoginAsServiceModule>("SOLRITRALoginAsServiceModule"))
                    loginAsServiceModule.ExecuteService(string.IsNullOrWhiteSpace(alias) ? SOLRITRAUtils.GetCurrentAliasWithoutPrincipal() : alias, "RMServices", true);
                // Restores the context data saved before the login, so the check does not leave
                // the caller running under the service identity.
                SOLRITRAContextManager.SetContextData(principal);
            }
        }

    }
}
