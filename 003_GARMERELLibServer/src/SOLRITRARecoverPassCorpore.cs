/*
 * Implements the recovery hooks against GUSUARIO rows. Each lookup first picks the column to match
 * on through GetCampo. When the Ldaplogon parameter is non-zero, most lookups first try rows with
 * IGNORARAUTENTICACAOLDAP = 'F' matched on that column, then fall back to CODUSUARIO.
 * SetValidationKey writes the key hash into INTERNO1 and GetValidationKey reads it back.
 * UpdatePassword checks complexity and history and raises the pre and post events. In one
 * transaction it then writes the hashed password and expiry date, clears INTERNO1, recomputes
 * CONTROLE, may change the LDAP password, and records history. GetSenderMail turns the args'
 * Sender text into a mail-sender kind.
 */
using System;
using System.Data;
using Castle.Core.Logging;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Server.ChangePassword;
using GARMEREL.Lib.Server.CrcBase;
using GARMEREL.Lib.Server.Properties;

namespace GARMEREL.Lib.Server
{
    [SOLRITRAServerInfoAttribute(typeof(Properties.Resources), "SLibSOLRITRARecoverPassCorpore", "G")]
    public class SOLRITRARecoverPassCorpore : SOLRITRARecoverPassBaseServer, IRMSCustomLogin
    {
        #region Public Events

        /// <summary>
        /// UpdatePasswordPre fires before any validation. UpdatePasswordPost fires after the
        /// complexity and history checks pass but before the transaction, so its handlers see a
        /// password that is not yet written. Both get null as the first UpdatePasswordArgs value.
        /// </summary>
        public event UpdatePasswordCustomEventHandle UpdatePasswordPre;
        public event UpdatePasswordCustomEventHandle UpdatePasswordPost;

        #endregion

        #region IRMSRecoverPassBaseServer property overloads

        /// <summary>
        /// Returns INTERNO1, or "" when no row matches. Example with Ldaplogon = 1 and campo =
        /// CODUSUARIOREDE: if the 'F' row on CODUSUARIOREDE yields nothing, the same text is
        /// retried as a CODUSUARIO on rows flagged 'T'.
        /// </summary>
        protected override string GetValidationKey(SOLRITRARecoverPassArgs RecoverPassArgs)
        {
            string campo = GetCampo();
            //altera a chave para obter apenas o usuário desta coluna
            if (DoNotUseLDAPLogon())
                return Convert.ToString(DBS.QueryValue("", "SELECT INTERNO1 FROM GUSUARIO (NOLOCK) WHERE " + campo + " = :1", RecoverPassArgs.User));

            string chaveSaida = Convert.ToString(DBS.QueryValue("", "SELECT INTERNO1 FROM GUSUARIO (NOLOCK) WHERE " + campo + " = :1 AND IGNORARAUTENTICACAOLDAP = 'F'", RecoverPassArgs.User));
            //se o usuario sera autenticado pelo corpore entao busca o CODUSUARIO
            if (String.IsNullOrEmpty(chaveSaida))
                chaveSaida =  Convert.ToString(DBS.QueryValue("", "SELECT INTERNO1 FROM GUSUARIO (NOLOCK) WHERE CODUSUARIO = :1 AND IGNORARAUTENTICACAOLDAP = 'T'", RecoverPassArgs.User));
        
            return chaveSaida;
        }

        protected override void UpdatePassword(SOLRITRAContext context, SOLRITRARecoverPassArgs RecoverPassArgs, string newPass, string confirmation)
        {
            // Rejects null args or an empty User before any database or parameter work.
            if (RecoverPassArgs == null || (RecoverPassArgs != null && string.IsNullOrEmpty(RecoverPassArgs.User)))
            {
                System.Diagnostics.Trace.WriteLine("O parâmetro RecoverPassArgs.User é necessário ser enviado para realizar a atualização da senha do usuário");
                throw new SOLRITRAApplicationException(Properties.Resources.S_buRecoverPassArgsUser);
            }
            string campo = GetCampo();

            IGParamsModule gParamsModule = SOLRITRABroker.CreateObject<IGParamsModule>("GPARAMSModule");
            ((IRMSModule)gParamsModule).SetDbServices(DBS);
            // When Upcaselogin is "T", UpperParam upper-cases the new password before hashing. A
            // missing value counts as "F".
            bool upcaseBoolean = SOLRITRAConvert.ToString((object)gParamsModule.CachedGParams.Upcaselogin, "F") == "T";
            bool integratedToLDAP = (gParamsModule.CachedGParams.Ldapinteg == 1);
            bool ldapIntegration = false;
            
            if (UpdatePasswordPre != null)
            {
                UpdatePasswordPre(this, new UpdatePasswordArgs(null, newPass, RecoverPassArgs.User, upcaseBoolean));
            }

            // True when the user's row matched on campo, with no flag filter, has
            // IGNORARAUTENTICACAOLDAP = 'T'. It defaults to "F" when no row is found.
            ldapIntegration = SOLRITRAConvert.ToString(DBS.QueryValue("F", "SELECT IGNORARAUTENTICACAOLDAP FROM GUSUARIO (NOLOCK) WHERE " + campo + " = :1", RecoverPassArgs.User)) == "T"; 
            string msgValidation;
            // Complexity is checked when LDAP integration is off, or when it is on and the user is
            // flagged 'T'. Integrated users flagged 'F' skip it.
            if ( !integratedToLDAP || (integratedToLDAP & ldapIntegration == true))
            {
                // An empty string is passed as the current password, since recovery has none.
                msgValidation = SOLRITRALogin.ValidatePasswordComplexity(DBS, string.Empty, newPass);
                if (!string.IsNullOrEmpty(msgValidation))//verifica se retornou algo, siginifica que o password não atende a quantidade de caracteres
                    throw new SOLRITRAApplicationException(msgValidation);
            }
            ChangePassParams changePassParams = new ChangePassParams(DBS, string.Empty, newPass, RecoverPassArgs.User);
            //caso a senha ja exista na base de dados gerar exception indicando isto
            IRMSHistoryPasswordService historyPassword = SOLRITRAChangePasswordFactory.Create<IRMSHistoryPasswordService>(changePassParams);
            
            // A non-empty message means the history service rejected the new password. It is
            // raised as a validation exception before anything is written.
            msgValidation = historyPassword.ValidateLastPasswordHistory();
            if(!string.IsNullOrEmpty(msgValidation))
                throw new SOLRITRAValidateException(msgValidation);
            
            if (UpdatePasswordPost != null)
            {
                UpdatePasswordPost(this, new UpdatePasswordArgs(null, newPass, RecoverPassArgs.User, upcaseBoolean));
            }

            // dataExpSenha is today plus DIASEXPSENHA days, or stays null when the value is 0 or
            // no row exists. Example: 30 gives today + 30 days. Under LDAP logon, a non-zero value
            // on the 'F' row is used directly, and only a 0 there triggers the 'T' lookup by
            // CODUSUARIO.
            DateTime? dataExpSenha = null;
            int ditasSenhaExpira;
            
            if (DoNotUseLDAPLogon())
            {
                ditasSenhaExpira = (int)DBS.QueryValue(0, "SELECT DIASEXPSENHA FROM GUSUARIO (NOLOCK) WHERE " + campo + " = :1", RecoverPassArgs.User);
                if (ditasSenhaExpira > 0)
                {
                    dataExpSenha = DateTime.Today.AddDays(ditasSenhaExpira);
                }
            }
            else
            {
                ditasSenhaExpira = (int)DBS.QueryValue(0, "SELECT DIASEXPSENHA FROM GUSUARIO (NOLOCK) WHERE " + campo + " = :1 AND IGNORARAUTENTICACAOLDAP = 'F'", RecoverPassArgs.User);
                if (ditasSenhaExpira == 0) 
                {
                    // O Usúario tentar logar com o código, mas não tem seu email cadastrado.
                    // Não automatico (campo "email") quanto no codigo "codusuario"
                    ditasSenhaExpira = (int)DBS.QueryValue(0, "SELECT DIASEXPSENHA FROM GUSUARIO (NOLOCK) WHERE CODUSUARIO = :1 AND IGNORARAUTENTICACAOLDAP = 'T'", RecoverPassArgs.User);
                    if (ditasSenhaExpira > 0)
                    {
                        dataExpSenha = DateTime.Today.AddDays(ditasSenhaExpira);
                    }
                }
                else
                {
                    dataExpSenha = DateTime.Today.AddDays(ditasSenhaExpira);
                }
            }

            // The connection is opened explicitly so that one transaction spans every write below.
            // The finally block closes it whether the commit succeeds or not.
            DBS.OpenConnection();

            try
            {

                DBS.BeginTransaction();

                // Any failure here rolls back and rethrows, including a failure in the CRC update,
                // the LDAP change or the history update. The password write is then undone as
                // well.
                try
                {
                    using (IRMSHashModule Hash = CreateModule<IRMSHashModule>("SOLRITRAHashModule"))
                    {
                        if (DoNotUseLDAPLogon())
                        {
                            // Clearing INTERNO1 means a later RecoverPassword with the same key
                            // finds an empty stored value and is rejected. OBRIGAALTERARSENHA is
                            // always set to "F".
                            DBS.QueryExec(
                                "UPDATE GUSUARIO SET SENHA = :1, DTAEXPSENHA = :2, OBRIGAALTERARSENHA = :3, INTERNO1 = NULL, RECMODIFIEDBY = CODUSUARIO, RECMODIFIEDON = $DATE" +
                                " WHERE " + campo + " = :4"
                                , Hash.GeneratePasswordWithDefinedHashAlgorithm(this.UpperParam(newPass, upcaseBoolean)), dataExpSenha, "F", RecoverPassArgs.User
                                );
                        }
                        else //quanto usuario for do corpore ou AD
                        {
                            int linhaAfetada = DBS.QueryExec(
                                "UPDATE GUSUARIO SET SENHA = :1, DTAEXPSENHA = :2, OBRIGAALTERARSENHA = :3, INTERNO1 = NULL, RECMODIFIEDBY = CODUSUARIO, RECMODIFIEDON = $DATE" +
                                " WHERE " + campo + " = :4 AND IGNORARAUTENTICACAOLDAP = 'F'"
                                , Hash.GeneratePasswordWithDefinedHashAlgorithm(this.UpperParam(newPass, upcaseBoolean)), dataExpSenha, "F", RecoverPassArgs.User
                                );
                            
                            // Zero affected rows means no 'F' row matched campo. The same values
                            // are then written to the 'T' row matched on CODUSUARIO, mirroring the
                            // lookup fallback.
                            if (linhaAfetada == 0)
                            {
                                // O Usuario foi qualificado com o codusuario mas nao esta cadastrado o email
                                DBS.QueryExec(
                                    "UPDATE GUSUARIO SET SENHA = :1, DTAEXPSENHA = :2, OBRIGAALTERARSENHA = :3, INTERNO1 = NULL, RECMODIFIEDBY = CODUSUARIO, RECMODIFIEDON = $DATE" +
                                    " WHERE CODUSUARIO = :4 AND IGNORARAUTENTICACAOLDAP = 'T'"
                                    , Hash.GeneratePasswordWithDefinedHashAlgorithm(this.UpperParam(newPass, upcaseBoolean)), dataExpSenha, "F", RecoverPassArgs.User
                                    );
                            }
                        }
                    }
                    
                    // The row is re-read after the update inside the same transaction, so the CRC
                    // stored in CONTROLE covers the new SENHA and DTAEXPSENHA.
                    if (DoNotUseLDAPLogon())
                    {
                        DataSet dsGUSUARIO = new DataSet();
                        string sql = "SELECT * FROM GUSUARIO (NOLOCK) WHERE " + campo + " = :1";
                        DBS.QueryFill(dsGUSUARIO, "GUSUARIO", sql, RecoverPassArgs.User);
                        DBS.QueryExec("UPDATE GUSUARIO SET CONTROLE = :1, RECMODIFIEDBY = CODUSUARIO, RECMODIFIEDON = $DATE WHERE " + campo + " = :2", crc.CalcCRCUsuario(dsGUSUARIO.Tables["GUSUARIO"].Rows[0]), RecoverPassArgs.User);
                    }
                    else
                    {
                        using (DataSet dsGUSUARIO = new DataSet())
                        {
                            string sql = "SELECT * FROM GUSUARIO (NOLOCK) WHERE " + campo + " = :1 AND IGNORARAUTENTICACAOLDAP = 'F'";
                            DBS.QueryFill(dsGUSUARIO, "GUSUARIO", sql, RecoverPassArgs.User);
                            // The CONTROLE update uses the same filter that found the row, so it
                            // targets the row the CRC was computed from.
                            if (dsGUSUARIO.Tables[0].Rows.Count > 0)
                            {
                                DBS.QueryExec("UPDATE GUSUARIO SET CONTROLE = :1, RECMODIFIEDBY = CODUSUARIO, RECMODIFIEDON = $DATE WHERE " + campo + " = :2 AND IGNORARAUTENTICACAOLDAP = 'F'", crc.CalcCRCUsuario(dsGUSUARIO.Tables["GUSUARIO"].Rows[0]), RecoverPassArgs.User);
                            }
                            else
                            {
                                sql = "SELECT * FROM GUSUARIO (NOLOCK) WHERE CODUSUARIO = :1 AND IGNORARAUTENTICACAOLDAP = 'T'";
                                DBS.QueryFill(dsGUSUARIO, "GUSUARIO", sql, RecoverPassArgs.User);
                                if (dsGUSUARIO.Tables[0].Rows.Count > 0)
                                {
                                    DBS.QueryExec("UPDATE GUSUARIO SET CONTROLE = :1, RECMODIFIEDBY = CODUSUARIO, RECMODIFIEDON = $DATE WHERE CODUSUARIO = :2 AND IGNORARAUTENTICACAOLDAP = 'T'", crc.CalcCRCUsuario(dsGUSUARIO.Tables["GUSUARIO"].Rows[0]), RecoverPassArgs.User);
                                }
                            }
                        }
                    }
                    
                    // Sends the plain newPass, not the upper-cased form that was hashed above.
                    if (ShouldUpdateLDAP(RecoverPassArgs))
                    {
                        using (SOLRITRALogin solritraLogin = new SOLRITRALogin())
                        {
                            solritraLogin.ChangeLdapPassword(RecoverPassArgs.User, string.Empty, newPass, DBS);
                        }
                    }

                    // History is recorded last, and a non-empty message here aborts the whole
                    // transaction.
                    msgValidation = historyPassword.UpdateLastPasswordHistory(true);
                    if(!string.IsNullOrEmpty(msgValidation))
                        throw new SOLRITRAValidateException(msgValidation);

                    DBS.Commit();
                }
                catch
                {
                    DBS.Rollback();
                    throw;
                }
            }
            finally
            { DBS.CloseConnection(); }
        }

        /// <summary>
        /// If the param is true, convert the string parameter
        /// to  uporcase and is return. If false just return the param
        /// </summary>
        /// <param name="str"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private string UpperParam(string str, bool param)
        {
            // ToUpper uses the current culture.
            if (param)
                return str.ToUpper();

            return str;
        }

        /// <summary>
        /// Returns the EMAIL column, or "" when nothing matches. The fallback here matches
        /// CODUSUARIO without filtering on IGNORARAUTENTICACAOLDAP.
        /// </summary>
        protected override string GetUserMail(SOLRITRARecoverPassArgs RecoverPassArgs)
        {
            string campo = GetCampo();
            if (DoNotUseLDAPLogon())
                return Convert.ToString(DBS.QueryValue("", "SELECT EMAIL FROM GUSUARIO (NOLOCK) WHERE " + campo + " = :1", RecoverPassArgs.User));


            string chaveSaida = Convert.ToString(DBS.QueryValue("", "SELECT EMAIL FROM GUSUARIO (NOLOCK) WHERE " + campo + " = :1 AND IGNORARAUTENTICACAOLDAP = 'F'", RecoverPassArgs.User));

            //se o usuario sera autenticado pelo corpore entao busca o CODUSUARIO
            if (String.IsNullOrEmpty(chaveSaida))
                chaveSaida = Convert.ToString(DBS.QueryValue("", "SELECT EMAIL FROM GUSUARIO (NOLOCK) WHERE CODUSUARIO = :1", RecoverPassArgs.User));


            return chaveSaida;

        }

        /// <summary>
        /// Checks account state, then returns the same address as GetUserMail for the caller to
        /// compare with the typed e-mail. Without DATALOGININVALIDO, STATUS must be "1". With it,
        /// the request is refused only while STATUS is not "1" and the lock period has not passed.
        /// Example: locked at 10:00 with Tempousrbloq 30 is refused at 10:20 but accepted at 10:31.
        /// A past DATAEXPIRACAO is refused. When no row is found, no check runs.
        /// </summary>
        protected override string GetConfirmationValue(SOLRITRARecoverPassArgs RecoverPassArgs)
        {
            DataTable userValidate = GetValidationParameters(RecoverPassArgs);
            if (userValidate.Rows.Count > 0)
            {

                if (userValidate.Rows[0]["DATALOGININVALIDO"] == System.DBNull.Value)//Se não foi bloqueado
                {
                    if (Convert.ToString(userValidate.Rows[0]["STATUS"]) != "1")
                        throw new SOLRITRAApplicationException(Resources.InactiveUser);

                }
                else
                {
                    //se esta dentro do tempo de bloqueio como o campo datalogininvalido so é preenchido quando a coluna status esta inativa em algum momento, entao nao verifica o status    
                    DateTime dataLogInvalido = SOLRITRAConvert.ToDateTime(userValidate.Rows[0]["DATALOGININVALIDO"]);
                    using (IGParamsModule gParamsModule = CreateModule<IGParamsModule>("GPARAMSModule"))
                    {
                        // A missing Tempousrbloq counts as 0 minutes, so the lock period has
                        // already passed.
                        if (Convert.ToString(userValidate.Rows[0]["STATUS"]) != "1" && dataLogInvalido.AddMinutes(SOLRITRAConvert.ToInt32(gParamsModule.CachedGParams.Tempousrbloq, 0)) > DateTime.Now)
                            throw new SOLRITRAApplicationException(Resources.DisabledUser);
                    }
                }

                if (userValidate.Rows[0]["DATAEXPIRACAO"] != System.DBNull.Value && Convert.ToDateTime(userValidate.Rows[0]["DATAEXPIRACAO"]) < DateTime.Now)
                    throw new SOLRITRAApplicationException(Resources.ExpiredUser);
            }
            return GetUserMail(RecoverPassArgs);
        }

        /// <summary>
        /// Returns the STATUS, DATAEXPIRACAO and DATALOGININVALIDO columns using the same
        /// 'F'-then-'T' row choice as the other lookups. The result may have no rows.
        /// </summary>
        private DataTable GetValidationParameters(SOLRITRARecoverPassArgs RecoverPassArgs)
        {
            string campo = GetCampo();

            if(DoNotUseLDAPLogon())
                return DBS.QuerySelect("GUSUARIO", "SELECT STATUS, DATAEXPIRACAO, DATALOGININVALIDO FROM GUSUARIO WHERE " + campo + " = :1", RecoverPassArgs.User);

            DataTable userValidate = DBS.QuerySelect("GUSUARIO", "SELECT STATUS, DATAEXPIRACAO, DATALOGININVALIDO FROM GUSUARIO WHERE " + campo + " = :1 AND IGNORARAUTENTICACAOLDAP = 'F'", RecoverPassArgs.User);
            if(userValidate.Rows.Count == 0)
                userValidate = DBS.QuerySelect("GUSUARIO", "SELECT STATUS, DATAEXPIRACAO, DATALOGININVALIDO FROM GUSUARIO WHERE CODUSUARIO = :1 AND IGNORARAUTENTICACAOLDAP = 'T'", RecoverPassArgs.User);

            return userValidate;
        }

        /// <summary>
        /// Writes the key hash into INTERNO1 with RECMODIFIEDBY set to "System". Under LDAP logon,
        /// it falls back to the 'T' row by CODUSUARIO when no 'F' row was updated.
        /// </summary>
        protected override void SetValidationKey(SOLRITRARecoverPassArgs RecoverPassArgs, string internalValue)
        {
            string campo = GetCampo();

            if (DoNotUseLDAPLogon())
            {
                DBS.QueryExec(@"
        UPDATE GUSUARIO 
           SET INTERNO1 = :1, 
               RECMODIFIEDBY = :2, 
               RECMODIFIEDON = $DATE WHERE " + campo + " = :3 ", internalValue, "System", RecoverPassArgs.User);
                return;
            }

            int linhaAfetada = DBS.QueryExec(@"
          UPDATE GUSUARIO 
             SET INTERNO1 = :1, 
                 RECMODIFIEDBY = :2, 
                 RECMODIFIEDON = $DATE WHERE " + campo + " = :3 AND IGNORARAUTENTICACAOLDAP = 'F'", internalValue, "System", RecoverPassArgs.User);
            if (linhaAfetada == 0)
            {
                DBS.QueryExec(@"
            UPDATE GUSUARIO 
               SET INTERNO1 = :1, 
                   RECMODIFIEDBY = :2, 
                   RECMODIFIEDON = $DATE WHERE CODUSUARIO = :3 AND IGNORARAUTENTICACAOLDAP = 'T'", internalValue, "System", RecoverPassArgs.User);

            }

        }

        /// <summary>
        /// Sender is compared ignoring case. "Company" looks up CodColigada and clears SenderMail.
        /// "System" and "GlobalCompany" clear SenderMail. "Custom" returns Company but leaves
        /// SenderMail and CodColigada as the caller set them, so a non-empty SenderMail makes the
        /// base SendMail use that address. Any other value, including null, gives None.
        /// </summary>
        protected override SOLRITRAMailSender GetSenderMail(SOLRITRARecoverPassArgs RecoverPassArgs)
        {
            //Sender e a substituição do antigo enum que trabalha com a origem do emial, porem foi alterado para string 
            // para se obter valores para instancia e se adequar a configuração externa da GParams
            if (string.Compare(RecoverPassArgs.Sender, "Company", true) == 0)
            {
                RecoverPassArgs.CodColigada = GetColigada(RecoverPassArgs);
                RecoverPassArgs.SenderMail = "";

                return SOLRITRAMailSender.Company;
            }
            else
                if (string.Compare(RecoverPassArgs.Sender, "System", true) == 0)
                {
                    RecoverPassArgs.SenderMail = "";
                    return SOLRITRAMailSender.System;
                }
                else //Sender = "Custom", valor passdo pelo construtor do form que levará o e-mail definido na GParams
                    if (string.Compare(RecoverPassArgs.Sender, "Custom", true) == 0)
                        return SOLRITRAMailSender.Company;
                    else
                        //adicionado enum GlobalCompany para fazer uma distinção quando envia a senha em qualquer empresa, 
                        //neste caso a origime sera a global company
                        if (string.Compare(RecoverPassArgs.Sender, "GlobalCompany", true) == 0)
                        {
                            RecoverPassArgs.SenderMail = "";
                            return SOLRITRAMailSender.GlobalCompany;
                        }
                        else
                        {
                            RecoverPassArgs.SenderMail = "";
                            return SOLRITRAMailSender.None;
                        }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Returns the company from the user's last context, or else the first in ascending order
        /// from GPERMIS. Under LDAP logon, the 'F' row is tried first, then the same two queries
        /// run for the 'T' row by CODUSUARIO. 0 means nothing was found.
        /// </summary>
        private int GetColigada(SOLRITRARecoverPassArgs RecoverPassArgs)
        {
            string campo = GetCampo();
            
            //Caso o LDAP esteja desligado, busca a ultima empresa acessada
            if (DoNotUseLDAPLogon())
            {
                int codColigada = Convert.ToInt32(DBS.QueryValue(0, "SELECT CODCOLIGADA FROM GULTIMOCONTEXTOUSUARIO (NOLOCK) \r\n" +
                    "              INNER JOIN GUSUARIO ON GUSUARIO.CODUSUARIO = GULTIMOCONTEXTOUSUARIO.CODUSUARIO WHERE GUSUARIO." + campo + " = :CODUSUARIO", RecoverPassArgs.User));

                if (codColigada == 0)
                    codColigada = Convert.ToInt32(DBS.QueryValue(0, @"SELECT DISTINCT CODCOLIGADA FROM GPERMIS (NOLOCK)
                INNER JOIN GUSUARIO ON GUSUARIO.CODUSUARIO = GPERMIS.CODUSUARIO WHERE GUSUARIO." + campo + " = :CODUSUARIO ORDER BY CODCOLIGADA ASC", RecoverPassArgs.User));

                return codColigada;
            }

            //Caso o usuario for autenticado pelo Corpore, busca a ultima empresa acessada
            int cod = Convert.ToInt32(DBS.QueryValue(0, "SELECT CODCOLIGADA FROM GULTIMOCONTEXTOUSUARIO (NOLOCK) \r\n" +
                "            INNER JOIN GUSUARIO ON GUSUARIO.CODUSUARIO = GULTIMOCONTEXTOUSUARIO.CODUSUARIO WHERE GUSUARIO." + campo + " = :CODUSUARIO AND GUSUARIO.IGNORARAUTENTICACAOLDAP = 'F'", RecoverPassArgs.User));
            
            if (cod == 0)
                cod = Convert.ToInt32(DBS.QueryValue(0, @"SELECT DISTINCT CODCOLIGADA FROM GPERMIS (NOLOCK)
              INNER JOIN GUSUARIO ON GUSUARIO.CODUSUARIO = GPERMIS.CODUSUARIO WHERE GUSUARIO." + campo + " = :CODUSUARIO AND GUSUARIO.IGNORARAUTENTICACAOLDAP = 'F' ORDER BY CODCOLIGADA ASC", RecoverPassArgs.User));
           
            //Caso o usuario for autenticado pelo AD, busca a ultima empresa acessada
            if (cod == 0)
                {
                cod = Convert.ToInt32(DBS.QueryValue(0, "SELECT CODCOLIGADA FROM GULTIMOCONTEXTOUSUARIO (NOLOCK) \r\n" +
                "              INNER JOIN GUSUARIO ON GUSUARIO.CODUSUARIO = GULTIMOCONTEXTOUSUARIO.CODUSUARIO WHERE GUSUARIO.CODUSUARIO = :CODUSUARIO AND GUSUARIO.IGNORARAUTENTICACAOLDAP = 'T'", RecoverPassArgs.User));

                if (cod == 0)
                    cod = Convert.ToInt32(DBS.QueryValue(0, @"SELECT DISTINCT CODCOLIGADA FROM GPERMIS (NOLOCK)
                INNER JOIN GUSUARIO ON GUSUARIO.CODUSUARIO = GPERMIS.CODUSUARIO WHERE GUSUARIO.CODUSUARIO = :CODUSUARIO AND GUSUARIO.IGNORARAUTENTICACAOLDAP = 'T' ORDER BY CODCOLIGADA ASC", RecoverPassArgs.User));
                }

            return cod;
        }

        /// <summary>
        /// Returns CODUSUARIOREDE only when Usacodusuariorede is 1 and either Unifiedlogon or
        /// Ldaplogon is 1. Example: Ldaplogon 1 with Usacodusuariorede 0 still gives CODUSUARIO. A
        /// null Unifiedlogon counts as off.
        /// </summary>
        private string GetCampo()
        {
            string campo = "CODUSUARIO";
            bool unifiedLogon = false;
            bool ldapLogon = false;
            bool usaCodUsuarioRede = false;

            using (IGParamsModule gParamsModule = CreateModule<IGParamsModule>("GPARAMSModule"))
            {
                gParamsModule.SetDbServices(DBS);            
                //se integração com ldap esta ligado entao busca o usuario  pelo campo CODUSUARIOREDE, caso contrario busca pelo codusuario
                //que é a comportamento padrão//                
                ldapLogon = gParamsModule.CachedGParams.Ldaplogon == 1;
                unifiedLogon = gParamsModule.CachedGParams.Unifiedlogon.HasValue && gParamsModule.CachedGParams.Unifiedlogon.Value == 1;
                usaCodUsuarioRede = gParamsModule.CachedGParams.Usacodusuariorede == 1;
            }
            
            if ((unifiedLogon || ldapLogon) && usaCodUsuarioRede)
                campo = "CODUSUARIOREDE";

            return campo;
        }

        /// <summary>
        /// True only when Ldapinteg is exactly 0.
        /// </summary>
        private bool DoNotUseLDAPIntegration()
        {
            using (IGParamsModule gParamsModule = CreateModule<IGParamsModule>("GPARAMSModule"))
            {
                return gParamsModule.CachedGParams.Ldapinteg == 0;
            }
        }

        /// <summary>
        /// True only when Ldaplogon is exactly 0. Every lookup uses this to choose between the
        /// single query and the 'F'-then-'T' path.
        /// </summary>
        private bool DoNotUseLDAPLogon()
        {
            using (IGParamsModule gParamsModule = CreateModule<IGParamsModule>("GPARAMSModule"))
            {
                return gParamsModule.CachedGParams.Ldaplogon == 0;
            }
        }

        /// <summary>
        /// Returns true only when LDAP integration is on and a row flagged 'F' exists, matched on
        /// campo or on CODUSUARIO. Users flagged 'T' never get an LDAP password change.
        /// </summary>
        private bool ShouldUpdateLDAP(SOLRITRARecoverPassArgs RecoverPassArgs)
        {
            if (DoNotUseLDAPIntegration())
                return false;

            string campo = GetCampo();
            bool existe = DBS.QueryFind("SELECT 1 FROM GUSUARIO WHERE " + campo + " = :1 AND IGNORARAUTENTICACAOLDAP = 'F'", RecoverPassArgs.User);
            if (!existe)
                existe = DBS.QueryFind("SELECT 1 FROM GUSUARIO WHERE CODUSUARIO = :1 AND IGNORARAUTENTICACAOLDAP = 'F'", RecoverPassArgs.User);

            return existe;
        }
        #endregion

        #region private fields

        /// <summary>
        /// Computes the CONTROLE value from the updated GUSUARIO row inside UpdatePassword.
        /// </summary>
        private SOLRITRACrcSecurity crc = new SOLRITRACrcSecurity();

        #endregion
    }
}
