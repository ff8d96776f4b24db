using System;
using System.Collections.Concurrent;
using GARMEREL.Lib.Properties;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Segurança de uma funcionalidade (ID de segurança = GAUTZMENU.TAGMENU) para o usuário na coligada.
    /// As permissões vêm de GAUTZMENU.PERMISSOES pelos perfis do usuário ('*' na posição = concedida:
    /// 0 visualizar, 1 incluir, 2 editar, 3 excluir); supervisor do sistema tem todas.
    /// </summary>
    public class SOLRITRASecurity : IRMSSecurity
    {
        #region Cache

        private static readonly ConcurrentDictionary<string, string> _userCache = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Limpa o cache de permissões dos usuários (nova sessão).
        /// </summary>
        public static void ClearUserCache()
        {
            _userCache.Clear();
        }

        private static string GetPermissions(int codColigada, string codUsuario, int securityId, string module)
        {
            string key = string.Join("|", codColigada, codUsuario, securityId, module);
            return _userCache.GetOrAdd(key, k =>
            {
                using (IRMSSecurityUtilsServer utils = SOLRITRABroker.CreateServer<IRMSSecurityUtilsServer>("SOLRITRASecurityUtilsServer"))
                {
                    if (utils.IsSupervisor(module, codColigada, codUsuario))
                        return new string('*', 4);
                }
                using (IRMSLoginServer login = SOLRITRABroker.CreateServer<IRMSLoginServer>("SOLRITRALoginServer"))
                    return login.GetSecurityInfo(codColigada, codUsuario, securityId) ?? string.Empty;
            });
        }

        #endregion

        #region Factory

        /// <summary>
        /// Cria a segurança da funcionalidade <paramref name="securityId"/> para o usuário na coligada.
        /// </summary>
        /// <param name="codColigada">Coligada.</param>
        /// <param name="codUsuario">Usuário.</param>
        /// <param name="securityId">ID de segurança (TAGMENU).</param>
        /// <param name="module">Sistema (CODSISTEMA).</param>
        /// <param name="executeId">Posição da permissão que <see cref="CheckPermission()"/> exige.</param>
        public static IRMSSecurity Factory(int codColigada, string codUsuario, int securityId, string module, int executeId)
        {
            return new SOLRITRASecurity(codColigada, codUsuario, securityId, module, executeId,
                GetPermissions(codColigada, codUsuario, securityId, module));
        }

        private readonly string _permissions;

        private SOLRITRASecurity(int codColigada, string codUsuario, int securityId, string module, int executeId, string permissions)
        {
            CodColigada = codColigada;
            CodUsuario = codUsuario;
            SecurityId = securityId;
            Module = module;
            ExecuteID = executeId;
            _permissions = permissions;
            InsertID = 1;
            EditID = 2;
            DeleteID = 3;
            InsertFilterID = EditFilterID = DeleteFilterID = PrintID = ValrelinSignID = -1;
            AllowView = CheckPermission(0);
            AllowInsert = AllowInsertFilter = CheckPermission(InsertID);
            AllowEdit = AllowEditFilter = CheckPermission(EditID);
            AllowDelete = AllowDeleteFilter = CheckPermission(DeleteID);
        }

        #endregion

        #region IRMSSecurity

        public bool AllowColigada { get { return _permissions.IndexOf('*') >= 0; } }
        public bool AllowDelete { get; set; }
        public bool AllowDeleteFilter { get; set; }
        public bool AllowEdit { get; set; }
        public bool AllowEditFilter { get; set; }
        public bool AllowInsert { get; set; }
        public bool AllowInsertFilter { get; set; }
        public bool AllowPrint { get; set; }
        public bool AllowValrelinSign { get; set; }
        public bool AllowFileRepo { get; set; }
        public bool AllowNotificationSlowSqlQuery { get; set; }
        public bool AllowNotificationSuggestionImg { get; set; }
        public string NotificationSuggestionNameImg { get; set; }
        public bool AllowView { get; set; }
        public int CodColigada { get; private set; }
        public string CodUsuario { get; private set; }
        public int DeleteFilterID { get; set; }
        public int DeleteID { get; set; }
        public int EditFilterID { get; set; }
        public int EditID { get; set; }
        public int ExecuteId { get { return ExecuteID; } }
        public int ExecuteID { get; set; }
        public int InsertFilterID { get; set; }
        public int InsertID { get; set; }
        public string Module { get; private set; }
        public int PrintID { get; set; }
        public int ValrelinSignID { get; set; }
        public int SecurityId { get; private set; }

        /// <summary>
        /// Exige a permissão <see cref="ExecuteID"/>; sem ela levanta exceção.
        /// </summary>
        public void CheckPermission()
        {
            if (!CheckPermission(ExecuteID))
                SOLRITRAException.Throw(Resources.SLibValidSemPermissaoParaExecutarAction);
        }

        /// <summary>
        /// Indica se a permissão da posição <paramref name="ID"/> foi concedida.
        /// </summary>
        public bool CheckPermission(int ID)
        {
            return ID >= 0 && ID < _permissions.Length && _permissions[ID] == '*';
        }

        #endregion
    }
}
