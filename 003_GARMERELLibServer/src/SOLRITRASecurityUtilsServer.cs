/*
 * Serves user-security requests on the server: password change, supervisor checks, field
 * visibility and read-only rules, extended-security SQL filters, menu tag permissions, custom
 * permissions and text encryption. Most public methods call InitServer first. They then either
 * hand off to a security or parameters module or query GUSUARIO and related tables through DBS. A
 * password change reads the global parameters and raises the pre-event, then validates. After
 * that, one transaction writes the new hash, recomputes the row checksum and, when LDAP
 * integration is on, changes the LDAP password. The uppercase field carries state from
 * UpdatePassword into UpdatePasswordPre_.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Client;
using GARMEREL.Lib.Server.CrcBase;
using GARMEREL.Lib.Criptografia;
using GARMEREL.Lib.Server.ChangePassword;

namespace GARMEREL.Lib.Server
{
    [SOLRITRAServerInfo("", "")]
    public class SOLRITRASecurityUtilsServer : SOLRITRAServer, IRMSSecurityUtilsServer, IRMSCustomLogin
    {
        /// <summary>
        /// Used only by ValidPasswordInfo to compare the stored SENHA value with the typed old
        /// password; Decrypt and Encrypt build their own local instances instead.
        /// </summary>
        private SOLRITRACriptografia crypto = new SOLRITRACriptografia();
        /// <summary>
        /// Computes the value written to CONTROLE after the password row has been updated and
        /// re-read.
        /// </summary>
        private SOLRITRACrcSecurity crc = new SOLRITRACrcSecurity();
        /// <summary>
        /// Set on every UpdatePassword call before the pre-event is raised, and keeps the last
        /// call's value afterwards; UpdatePasswordPre_ copies it into the event arguments.
        /// </summary>
        private bool uppercase;

        /// <summary>
        /// Raised by UpdatePasswordPre_ before any validation, so a handler sees the attempt even
        /// when validation later rejects it.
        /// </summary>
        public event UpdatePasswordCustomEventHandle UpdatePasswordPre;

        public event UpdatePasswordCustomEventHandle UpdatePasswordPost;

        /// <summary>
        /// Steps run in a fixed order: read parameters, raise the pre-event, validate, compute
        /// expiry, then update inside one transaction. The new password is hashed in upper case
        /// when the Upcaselogin parameter is "T", but LDAP receives the values as typed.
        /// </summary>
        public void UpdatePassword(SOLRITRAContext context, string old, string updated, string confirmation)
        {
            InitServer();

            GParams.IGParamsModule gParamsModule = SOLRITRABroker.CreateObject<GParams.IGParamsModule>("GPARAMSModule");
            // DBS must be set on the module before CachedGParams is read, or the parameters would
            // not come from this server's database.
            gParamsModule.SetDbServices(DBS);

            // Only the exact value "T" enables upper-casing; a missing value falls back to "F", so
            // case is kept.
            this.uppercase = SOLRITRAConvert.ToString(gParamsModule.CachedGParams.Upcaselogin, "F") == "T";
            // LDAP integration is on only when Ldapinteg converts to 1; a missing value falls back
            // to 0.
            bool ldapinteg = SOLRITRAConvert.ToInt32(gParamsModule.CachedGParams.Ldapinteg, 0) == 1;

            // Faz a colocação em caixa alta conforme o GParamsSeg.
            this.UpdatePasswordPre_(context, this.UpperParam(old, this.uppercase), this.UpperParam(updated, this.uppercase), this.UpperParam(confirmation, this.uppercase), context.CodUsuario);

            // Valida se foram inseridas informações e se essas forão inseridas corretamente.
            this.ValidPasswordInfo(this.UpperParam(old, this.uppercase), this.UpperParam(updated, this.uppercase), this.UpperParam(confirmation, this.uppercase), context.CodUsuario);

            // Data de Expiração.
            int intDiasExp = (int)this.DBS.QueryValue(0, "SELECT DIASEXPSENHA FROM GUSUARIO (NOLOCK) WHERE CODUSUARIO = :1", context.CodUsuario);

            // With DIASEXPSENHA = 30 the new expiry is today plus 30 days; with 0 the password
            // expires today.
            DateTime newExp = DateTime.Today.AddDays(intDiasExp);

            // The connection is opened here so both updates and the LDAP call share one
            // transaction; the finally block closes it even after a rollback.
            this.DBS.OpenConnection();
            try
            {
                this.DBS.BeginTransaction();
                try
                {
                    // Writes the hashed new password and the new expiry, sets OBRIGAALTERARSENHA
                    // to "F" and sets CONTROLE to 0 until the checksum is recomputed below.
                    using (IRMSHashModule hashModule = this.CreateModule<IRMSHashModule>("SOLRITRAHashModule"))
                    {
                        this.DBS.QueryExec(
                            @"UPDATE GUSUARIO SET RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE, SENHA = :1, DTAEXPSENHA = :2, 
            OBRIGAALTERARSENHA = :3, CONTROLE = :4 WHERE CODUSUARIO = :5",
                            context.CodUsuario,
                            hashModule.GeneratePasswordWithDefinedHashAlgorithm(this.UpperParam(updated, this.uppercase)),
                            newExp,
                            "F",
                            0,
                            context.CodUsuario);
                    }

                    // The row is re-read after the update so the checksum covers the new SENHA,
                    // DTAEXPSENHA and flag. Rows[0] expects the user row to exist.
                    using (DataSet ds = new DataSet())
                    {
                        const string SQL_ = @"SELECT *
                           FROM GUSUARIO (NOLOCK) 
                           WHERE CODUSUARIO = :1";

                        this.DBS.QueryFill(ds, "GUSUARIO", SQL_, context.CodUsuario);

                        this.DBS.QueryExec("UPDATE GUSUARIO SET RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE, CONTROLE = :1 WHERE CODUSUARIO = :2", context.CodUsuario, this.crc.CalcCRCUsuario(ds.Tables["GUSUARIO"].Rows[0]), context.CodUsuario);
                    }

                    // This runs inside the transaction, so an exception from the LDAP change rolls
                    // back both GUSUARIO updates.
                    if (ldapinteg)
                    {
                        using (SOLRITRALogin login = new SOLRITRALogin())
                        {
                            login.ChangeLdapPassword(context.CodUsuario, old, updated, this.DBS);
                        }
                    }

                    this.DBS.Commit();
                }
                catch
                {
                    // Undo the updates and rethrow the same exception, so the caller sees the
                    // original failure.
                    this.DBS.Rollback();
                    throw;
                }
            }
            finally
            {
                this.DBS.CloseConnection();
            }
        }

        /// <summary>
        /// Delegates to the security module for one company (codColigada) of the given system.
        /// </summary>
        public bool IsSupervisor(string codSistema, int codColigada, string codUsuario)
        {
            this.InitServer();
            SOLRITRASecurityUtilsMod securityUtilsMod = this.CreateModule<SOLRITRASecurityUtilsMod>();
            return securityUtilsMod.IsSupervisor(codSistema, codColigada, codUsuario);
        }

        /// <summary>
        /// Same check as IsSupervisor, but across every company of the system.
        /// </summary>
        public bool IsSupervisorInSomeCompany(string codSistema, string codUsuario)
        {
            this.InitServer();
            SOLRITRASecurityUtilsMod securityUtilsMod = this.CreateModule<SOLRITRASecurityUtilsMod>();
            return securityUtilsMod.IsSupervisorInSomeCompany(codSistema, codUsuario);
        }

        /// <summary>
        /// Método Criado para a validação das informações passadas pela interface.
        /// </summary>
        /// <param name="old">Senha Antiga.</param>
        /// <param name="updated">Senha Atualizada</param>
        /// <param name="confirmation">Confirmação da Senha Atualizada</param>
        private void ValidPasswordInfo(string old, string updated, string confirmation, string userCode)
        {
            // Whitespace-only values count as empty; all three fields are required.
            if ((old.Trim().Length == 0 || updated.Trim().Length == 0) || confirmation.Trim().Length == 0)
            {
                throw new ApplicationException(Properties.Resources.SLibCamposSenhaNovaEConfirmacao); // Campos referentes as senhas são obrigatórios.
            }

            // Ordinal, case-sensitive comparison; when upper-casing is on both values arrive
            // already upper-cased, so case differences no longer matter.
            if (!updated.Equals(confirmation))
            {
                throw new ApplicationException(Properties.Resources.SLibNovaSenhaEConfirmacaoDevemSerIguais); // Os campos da Nova Senha e Confirmação devem ser iguais.
            }

            // An empty or null message means the new password passed the complexity rules; any
            // other text is thrown as the error message.
            string validatePasswordComplexityMessage = SOLRITRALogin.ValidatePasswordComplexity(this.DBS, old, updated);
            if (!string.IsNullOrEmpty(validatePasswordComplexityMessage))
            {
                throw new ApplicationException(validatePasswordComplexityMessage);
            }

            // The history service is built for this user and the new password.
            ChangePassParams parans = new ChangePassParams(this.DBS, string.Empty, updated, userCode);

            IRMSHistoryPasswordService service = SOLRITRAChangePasswordFactory.Create<IRMSHistoryPasswordService>(parans);

            // The history check runs before the old password is verified, so a reused password is
            // reported even when the old password is wrong.
            validatePasswordComplexityMessage = service.ValidateLastPasswordHistory();
            if (!string.IsNullOrEmpty(validatePasswordComplexityMessage))
            {
                throw new SOLRITRAValidateException(validatePasswordComplexityMessage);
            }

            // Verifica se a senha digitada no campo "Senha atual" está de acordo com a senha do usuário no banco de dados
            if (!this.crypto.CheckPassword((string)this.DBS.QueryValue(string.Empty, "SELECT SENHA FROM GUSUARIO (NOLOCK) WHERE CODUSUARIO = :1", userCode), old)) // Senha digitada não confere com senha atual.
            {
                // Reached when the stored SENHA does not match the typed old password as checked
                // by CheckPassword.
                throw new ApplicationException(Properties.Resources.SLibSenhaDigitadaNaoConfereComSenhaAtual);
            }

            // Atualizar historico de senha, se permitido. (Parametros escopo GLOBAL)
            validatePasswordComplexityMessage = service.UpdateLastPasswordHistory(true);
            // The history update comes last, so it is reached only after every check above has
            // passed.
            if (!string.IsNullOrEmpty(validatePasswordComplexityMessage))
            {
                throw new SOLRITRAValidateException(validatePasswordComplexityMessage);
            }
        }

        /// <summary>
        /// The handler receives the old and new values after upper-casing; the confirmation and
        /// userCode values are not passed to it.
        /// </summary>
        private void UpdatePasswordPre_(SOLRITRAContext context, string old, string updated, string confirmation, string userCode)
        {
            if (this.UpdatePasswordPre != null)
            {
                UpdatePasswordArgs args = new UpdatePasswordArgs(old, updated, context.CodUsuario, this.uppercase);
                this.UpdatePasswordPre(this, args);
            }
        }

        /// <summary>
        /// Coloca em caixa alta caso o parametro seja positivo.
        /// </summary>
        /// <param name="str">string a se converter.</param>
        /// <param name="param">Parametro que deve ser observado.</param>
        /// <returns>String em caixa alta.</returns>
        private string UpperParam(string str, bool param)
        {
            // ToUpper uses the current culture; with param false the string is returned unchanged.
            return param ? str.ToUpper() : str;
        }

        /// <summary>
        /// Checagem de Campo Visível
        /// </summary>
        public bool FieldIsVisible(int codColigada, string codSistema, string codUsuario, string tableName, string fieldName)
        {
            // The module is created per call and disposed as soon as the answer is read.
            this.InitServer();

            using (SOLRITRASecurityUtilsMod securityUtilsMod = this.CreateModule<SOLRITRASecurityUtilsMod>())
            {
                return securityUtilsMod.FieldIsVisible(codColigada, codSistema, codUsuario, tableName, fieldName);
            }
        }

        /// <summary>
        /// Checagem de Campo de Somente Leitura
        /// </summary>
        public bool FieldIsReadOnly(int codColigada, string codSistema, string codUsuario, string tableName, string fieldName)
        {
            // Same pattern as FieldIsVisible: one module per call, disposed after use.
            this.InitServer();

            using (SOLRITRASecurityUtilsMod securityUtilsMod = this.CreateModule<SOLRITRASecurityUtilsMod>())
            {
                return securityUtilsMod.FieldIsReadOnly(codColigada, codSistema, codUsuario, tableName, fieldName);
            }
        }

        /// <summary>
        /// Usado quando o objeto não pode ser bindado diretamente no banco
        /// e antigamente, o código era capturado do scope do server, metodo inutilizado no server
        /// e usavamos ele acessando por aqui.
        /// </summary>
        public string GetExtSecurity(string tabela, bool prefixTable, int codColigada, bool allowGlobal, string codSistema, string codUsuario)
        {
            this.InitServer();

            // This flag stays set on the shared DBS after the method returns and affects later
            // security filtering on it.
            this.DBS.AllowGlobalRecordsInSecurity = allowGlobal;
            using (SOLRITRAExtSecurity extSec = new SOLRITRAExtSecurity(this.DBS))
            {
                if (extSec.IsSecurityOn())
                {
                    // The base query is built with "WHERE 0=1", so it never matches any rows and
                    // only serves as a carrier for the filter. The table name is inserted as text,
                    // not as a bind parameter.
                    return extSec.GetSQLFilter(string.Format("SELECT * FROM {0} (NOLOCK) WHERE 0=1", tabela), null, prefixTable, codColigada, codSistema, codUsuario);
                }
            }

            // Also returned when extended security is off.
            return string.Empty;
        }

        public bool CheckTagPermissionOrSupervisorByModule(int codcoligada, string codsistema, string codusuario, string tagmenu, bool isSupervisor)
        {
            this.InitServer();

            // Finds whether any profile of the user in this company and system is authorized for
            // the menu tag.
            string sql =
                @"SELECT GAUTZMENU.CODSISTEMA FROM GUSRPERFIL INNER JOIN GAUTZMENU ON (GUSRPERFIL.CODPERFIL = GAUTZMENU.CODPERFIL AND GUSRPERFIL.CODSISTEMA = GAUTZMENU.CODSISTEMA) 
                   WHERE GUSRPERFIL.CODUSUARIO = :1 AND GUSRPERFIL.CODCOLIGADA = :2 AND GUSRPERFIL.CODSISTEMA = :3 AND GAUTZMENU.TAGMENU = :4";

            List<object> parameters = new List<object> { codusuario, codcoligada, codsistema, tagmenu };

            // When isSupervisor is true, a user marked SUPERVISOR = 1 in GPERMIS also passes. The
            // same three values are added again because :5 to :7 are separate placeholders.
            if (isSupervisor)
            {
                sql +=
                    @" UNION
               SELECT CODSISTEMA FROM GPERMIS WHERE SUPERVISOR = 1 AND CODUSUARIO = :5 AND GPERMIS.CODCOLIGADA = :6  AND GPERMIS.CODSISTEMA = :7";

                parameters.Add(codusuario);
                parameters.Add(codcoligada);
                parameters.Add(codsistema);
            }

            // Returns true when either part of the query yields at least one row.
            return this.DBS.QueryFind(sql, parameters.ToArray());
        }

        public DataTable GetUsrPerfil(string codSistema, string codPerfil)
        {
            this.InitServer();

            // The two named parameters are bound from the following arguments in order.
            return this.DBS.QuerySelect("GUSRPERFIL", "SELECT CODUSUARIO FROM GUSRPERFIL (NOLOCK) WHERE CODSISTEMA = :CODSISTEMA AND CODPERFIL = :CODPERFIL", codSistema, codPerfil);
        }

        [Obsolete("Este serviço foi descontinuado. Houve uma alteração no License Server - Chave de Emergência e Modo de Contingência.\r\n              https://docs.example/pages/viewpage.action?pageId=746514571", false)]
        public int VldStartPsw()
        {
            // Always returns the constant -10.
            return -10;
        }

        /// <summary>
        /// Updates each item in place and returns the same list. Every item triggers two separate
        /// module calls, one for visibility and one for read-only.
        /// </summary>
        public List<SOLRITRAPropertyAttributeDTO> GetProperiesInfo(int codColigada, string codSistema, string codUsuario, List<SOLRITRAPropertyAttributeDTO> propertiesList)
        {
            foreach (SOLRITRAPropertyAttributeDTO item in propertiesList)
            {
                item.Visible = this.FieldIsVisible(codColigada, codSistema, codUsuario, item.TableName, item.ColumnName);
                item.ReadOnly = this.FieldIsReadOnly(codColigada, codSistema, codUsuario, item.TableName, item.ColumnName);
            }

            return propertiesList;
        }

        /// <summary>
        /// Throws the license-parameters resource message when the stored checksum check fails; it
        /// does not call InitServer itself.
        /// </summary>
        internal void CheckCrcGParamsLicence()
        {
            using (GParams.IGParamsCRCManagement gParamsCRCManagement = this.CreateModule<GParams.IGParamsCRCManagement>("GParamsModule"))
            {
                if (!gParamsCRCManagement.CheckCRCParamsLicense())
                {
                    SOLRITRAException.Throw(Properties.Resources.SLibValidCRCLicensaGPARAMSInvalido);
                }
            }
        }

        /// <summary>
        /// Recomputes and stores the license-parameters checksum through the same module as
        /// CheckCrcGParamsLicence.
        /// </summary>
        internal void CalcCrcGParamsLicence()
        {
            using (GParams.IGParamsCRCManagement gParamsCRCManagement = this.CreateModule<GParams.IGParamsCRCManagement>("GParamsModule"))
            {
                gParamsCRCManagement.UpdateCRCParamsLicense();
            }
        }

        [Obsolete("Não se deve checar mais chave de emergência no ERP", false)]
        public byte[] GetEmergencyKey()
        {
            this.InitServer();

            object vetPass = null;

            using (GParams.IGParamsModule gParamsModule = this.CreateModule<GParams.IGParamsModule>("GParamsModule"))
            {
                // The cached value is copied out before the module is disposed.
                vetPass = gParamsModule.CachedGParams.Emergencykey;
            }

            // A stored key is converted to a string and then to UTF-8 bytes; when no key is stored
            // the method returns null.
            return vetPass == null ? null : Encoding.UTF8.GetBytes(Convert.ToString(vetPass));
        }

        [Obsolete("Não se deve checar mais chave de emergência no ERP", false)]
        public bool CheckEmergencyKey(byte[] emergencyFile, int codColigada, DateTime systemDate)
        {
            // Always returns false, whatever arguments are passed.
            return false;
        }

        public string GetWSUserForFluig()
        {
            this.InitServer();
            using (GParams.IGParamsModule gParamsModule = this.CreateModule<GParams.IGParamsModule>("GParamsModule"))
            {
                // Read from the cached parameters, not queried fresh.
                return gParamsModule.CachedGParams.Wsuserforfluig;
            }
        }

        public void DefinePermission(string action, params PermitionMode[] permitionsMode)
        {
            this.InitServer();
            // Permissions are applied for the user of the current session, not for a user passed
            // in.
            CustomSecurity.SOLRITRACustomPermissionModule customPermissionModule = new CustomSecurity.SOLRITRACustomPermissionModule(this.DBS, SOLRITRASession.Context.CodUsuario);
            customPermissionModule.Apply(action, permitionsMode);
        }

        public void DefineModulePermission(string module, bool allow)
        {
            this.InitServer();
            CustomSecurity.SOLRITRACustomPermissionModule customPermissionModule = new CustomSecurity.SOLRITRACustomPermissionModule(this.DBS, SOLRITRASession.Context.CodUsuario);
            // allow true unblocks the module and false blocks it.
            if (allow)
            {
                customPermissionModule.AllowModule(module);
            }
            else
            {
                customPermissionModule.BlockModule(module);
            }
        }

        public void UpdateEmailUsuario(string codUsuario, string email)
        {
            this.InitServer();
            using (var solritraSecUtilsModule = this.CreateModule<SOLRITRASecurityUtilsMod>())
            {
                solritraSecUtilsModule.UpdateEmailUsuario(codUsuario, email);
            }
        }

        public string Decrypt(string text, string key)
        {
            // A null, empty or whitespace text returns an empty string without touching the key.
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            SOLRITRACriptografia crypto = new SOLRITRACriptografia();
            return crypto.Decrypt(text, key);
        }

        public string Encrypt(string text, string key)
        {
            // The same empty-input rule as Decrypt applies before encrypting.
            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            SOLRITRACriptografia crypto = new SOLRITRACriptografia();
            return crypto.Encripty(text, key);
        }
    }
}
