/*
 * Checks a new password against the user's stored password history and records new passwords in
 * it, keeping only the most recent ones. Both public methods read the history size from a system
 * parameter. They do nothing when that size is zero or less, or when the user code or the password
 * is empty. ValidateLastPasswordHistory compares the new plain password with the stored hashes,
 * newest first. UpdateLastPasswordHistory inserts the new hash and then trims older rows, so
 * validating after an update would match the password just inserted.
 */
using System;
using System.Data;
using GARMEREL.Lib.Criptografia;

namespace GARMEREL.Lib.Server.ChangePassword
{
    /// <summary>
    /// Histórico de senhas do usuário na tabela GHISTORICOSENHA. O número de senhas guardadas
    /// vem do parâmetro de sistema LastPasswordHistory (0 desliga o histórico).
    /// </summary>
    internal class SOLRITRAHistoryPasswordService : IRMSHistoryPasswordService
    {
        internal const string MsgSenhaRepetida = "A nova senha não pode ser igual a nenhuma das últimas {0} senhas utilizadas.";

        private readonly ChangePassParams _params;
        private readonly SOLRITRACriptografia _crypt = new SOLRITRACriptografia();

        public SOLRITRAHistoryPasswordService(ChangePassParams changePassParams)
        {
            _params = changePassParams;
        }

        #region IRMSHistoryPasswordService

        public string ValidateLastPasswordHistory()
        {
            int limit = GetLimit();
            if (limit <= 0 || String.IsNullOrEmpty(_params.CodUsuario) || String.IsNullOrEmpty(_params.Password))
                return String.Empty;

            DataTable history = SelectHistory();
            int count = 0;
            foreach (DataRow row in history.Rows)
            {
                // Only the newest "limit" rows are compared even if the table holds more: with
                // limit 3, rows 0 to 2 are checked and the fourth row stops the loop.
                if (count++ >= limit) break;
                string hash = SOLRITRAConvert.ToString(row["SENHA"]);
                // Rows with an empty hash are skipped rather than treated as a match.
                if (!String.IsNullOrEmpty(hash) && _crypt.CheckPassword(hash, _params.Password))
                    return String.Format(MsgSenhaRepetida, limit);
            }
            return String.Empty;
        }

        public string UpdateLastPasswordHistory(bool generateHash)
        {
            int limit = GetLimit();
            if (limit <= 0 || String.IsNullOrEmpty(_params.CodUsuario) || String.IsNullOrEmpty(_params.Password))
                return String.Empty;

            try
            {
                // When generateHash is false, Password is stored as given, so the caller must pass
                // an already hashed value.
                string hash = _params.Password;
                if (generateHash)
                {
                    using (IRMSHashModule hashModule = SOLRITRABroker.CreateObject<IRMSHashModule>("SOLRITRAHashModule"))
                    {
                        hashModule.SetDbServices(_params.DBS);
                        hash = hashModule.GeneratePasswordWithDefinedHashAlgorithm(_params.Password);
                    }
                }

                _params.DBS.QueryExec(@"INSERT INTO GHISTORICOSENHA (CODUSUARIO, SENHA, DATAALTERACAO)
                                        VALUES (:CODUSUARIO, :SENHA, $DATE)", _params.CodUsuario, hash);

                // Mantém só as últimas "limit" senhas
                DataTable history = SelectHistory();
                // Rows come newest first and include the row just inserted, so with limit 3 and 5
                // rows, rows 3 and 4 (the oldest) are deleted.
                for (int i = limit; i < history.Rows.Count; i++)
                {
                    _params.DBS.QueryExec("DELETE FROM GHISTORICOSENHA WHERE IDHISTORICO = :IDHISTORICO",
                        history.Rows[i]["IDHISTORICO"]);
                }
            }
            catch (Exception e)
            {
                // Failures are returned as text instead of thrown; an empty string means success.
                return SOLRITRAException.GetExceptionText(e);
            }
            return String.Empty;
        }

        #endregion

        #region Métodos privados

        private int GetLimit()
        {
            // Pela conexão da troca de senha: a troca antes do login não tem usuário autenticado no servidor de parâmetros
            var parameter = new SOLRITRASystemParamsManager(_params.DBS).GetParameter(SystemParameters.LastPasswordHistory) as SOLRITRASystemParameter<int>;
            // A missing parameter yields 0, which turns both checks and recording off.
            return parameter == null ? 0 : parameter.Value;
        }

        private DataTable SelectHistory()
        {
            // IDHISTORICO breaks ties between rows with the same DATAALTERACAO, keeping the
            // newest-first order stable for the limit counting.
            return _params.DBS.QuerySelect("GHISTORICOSENHA",
                @"SELECT IDHISTORICO, SENHA FROM GHISTORICOSENHA (NOLOCK)
                  WHERE CODUSUARIO = :CODUSUARIO ORDER BY DATAALTERACAO DESC, IDHISTORICO DESC", _params.CodUsuario);
        }

        #endregion
    }
}
