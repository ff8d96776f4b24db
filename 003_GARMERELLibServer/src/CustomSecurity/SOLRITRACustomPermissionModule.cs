/*
 * Reads and writes action permissions in GBKACTION and module access flags in GMODULO through the
 * injected IDbServices, stamping every write with the user passed to the constructor. Apply first
 * checks that the action's row names a loadable assembly and a type marked with
 * ActionInfoAttribute, then stores the encoded permissions, and finally syncs the action's TAGMENU
 * from that attribute. Permissions are stored as four characters, with one slot each for View,
 * Insert, Edit and Delete, and are decoded back by letter. Readers fall back to a fixed default
 * set when there is no row or no value. Menu checks build on that decoding and treat a string that
 * decodes to no mode as blocked.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Server.Properties;

namespace GARMEREL.Lib.Server.CustomSecurity
{
    public class SOLRITRACustomPermissionModule
    {
        private readonly IDbServices _dbService;
        /// <summary>
        /// User name written to RECMODIFIEDBY, and also to RECCREATEDBY on insert, by every write
        /// in this class.
        /// </summary>
        private readonly String _currentUser;

        public SOLRITRACustomPermissionModule(IDbServices dbService, String currentUser)
        {
            _dbService = dbService;
            _currentUser = currentUser;
        }

        #region API
        /// <summary>
        /// Validation runs before any write, so an invalid action throws with the reason from
        /// CheckActionByName and nothing changes. The permission update then needs exactly one
        /// matching row, or it throws before the tag sync. Example: Apply("X", View, Edit) stores
        /// "V*E*"; modes outside the four slots, such as Admin, leave no mark.
        /// </summary>
        public void Apply(String action, params PermitionMode[] permitions)
        {
            String message;
            if (!CheckActionByName(action, out message))
                throw new Exception(message);

            String pemitionsValues = CastToString(permitions);
            ApplyPermitionsFor(action, pemitionsValues);
            UpdateActionTable(action);
        }

        /// <summary>
        /// Sets GMODULO.PERMISSOES to "S" for the module whose CLASSNAME matches and throws unless
        /// exactly one row is updated; BlockModule below writes "N" the same way.
        /// </summary>
        public void AllowModule(String module)
        {
            ApplyPermitionsForModule(module, true);
        }

        public void BlockModule(String module)
        {
            ApplyPermitionsForModule(module, false);
        }

        public PermitionMode[] GetPermitionFromAction(String action)
        {
            // Fallback used when the action has no row or a NULL PERMISSOES. It holds Admin,
            // Delete, Edit and Insert but not View, and is built only when one of those paths
            // reads it.
            Lazy<PermitionMode[]> defaultPermitions =
                new Lazy<PermitionMode[]>(() => new[] {PermitionMode.Admin, PermitionMode.Delete, PermitionMode.Edit, PermitionMode.Insert});
            DataTable modules =
                _dbService.QuerySelect("GBKACTION", "SELECT PERMISSOES FROM GBKACTION WHERE IDACTION = :IDACTION", action);

            if (modules == null || modules.Rows.Count == 0)
            {
                return defaultPermitions.Value;
            }

            DataRow moduleRow = modules.Rows[0];
            // The as cast turns a DBNull column into null, which sends a NULL PERMISSOES to the
            // default above.
            String data = moduleRow["PERMISSOES"] as String;

            if (data == null)
            {
                return defaultPermitions.Value;
            }

            // A stored string is decoded even when it grants nothing: "****" yields an empty
            // array, not the default.
            return CastToPermitionModeArray(data);
        }

        /// <summary>
        /// Same lookup and fallbacks as GetPermitionFromAction but keyed by TAGMENU; when several
        /// actions share the tag, only the first returned row is decoded.
        /// </summary>
        public PermitionMode[] GetPermitionFromTag(Int32 tagMenu)
        {
            Lazy<PermitionMode[]> defaultPermitions =
                new Lazy<PermitionMode[]>(() => new[] {PermitionMode.Admin, PermitionMode.Delete, PermitionMode.Edit, PermitionMode.Insert});
            DataTable modules =
                _dbService.QuerySelect("GBKACTION", "SELECT PERMISSOES FROM GBKACTION WHERE TAGMENU = :TAGMENU",
                    tagMenu);

            if (modules == null || modules.Rows.Count == 0)
            {
                return defaultPermitions.Value;
            }

            DataRow moduleRow = modules.Rows[0];
            String data = moduleRow["PERMISSOES"] as String;

            if (data == null)
            {
                return defaultPermitions.Value;
            }

            return CastToPermitionModeArray(data);
        }
        #endregion

        #region Utils
        private void ApplyPermitionsFor(String action, String pemitionsValues)
        {
            Int32 count =
                _dbService.QueryExec("UPDATE GBKACTION SET PERMISSOES = :PERMISSOES, " +
                                      "RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE " +
                                      "WHERE IDACTION = :IDACTION", pemitionsValues, _currentUser, action);
            // Zero matches and several rows with the same IDACTION both count as failure.
            if (count != 1)
                throw new Exception(Resources.NaoFoiPossivelAtualizarOsDadosDaTabelaDeActions);
        }

        private void ApplyPermitionsForModule(String module, Boolean access)
        {
            Int32 count =
                _dbService.QueryExec(
                    "UPDATE GMODULO SET PERMISSOES = :PERMISSOES, RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE WHERE CLASSNAME = :CLASSNAME",
                    access ? "S" : "N", _currentUser, module);
            if (count != 1)
                throw new Exception(Resources.NaoFoiPossivelAtualizarDadosDosModulos);
        }

        private String CastToString(PermitionMode[] permitions)
        {
            // Each slot starts as '*', meaning not granted, so a null or empty array encodes as
            // "****".
            Char[] result = new String('*', 4).ToArray();

            if (permitions == null) permitions = new PermitionMode[0];
            if (permitions.Contains(PermitionMode.View)) result[0] = 'V';
            if (permitions.Contains(PermitionMode.Insert)) result[1] = 'I';
            if (permitions.Contains(PermitionMode.Edit)) result[2] = 'E';
            if (permitions.Contains(PermitionMode.Delete)) result[3] = 'D';

            return new String(result);
        }

        /// <summary>
        /// Decodes by the presence of each letter anywhere in the string, so the result lists modes
        /// in View, Insert, Edit, Delete order whatever the stored order. Null or whitespace gives
        /// an empty array.
        /// </summary>
        private PermitionMode[] CastToPermitionModeArray(String permitions)
        {
            if (String.IsNullOrWhiteSpace(permitions))
                return new PermitionMode[0];

            var result = new System.Collections.Generic.List<PermitionMode>();
            if (permitions.Contains('V')) result.Add(PermitionMode.View);
            if (permitions.Contains('I')) result.Add(PermitionMode.Insert);
            if (permitions.Contains('E')) result.Add(PermitionMode.Edit);
            if (permitions.Contains('D')) result.Add(PermitionMode.Delete);

            return result.ToArray();
        }

        /// <summary>
        /// Checks, in order, that the action has a row, that NOMEASSEMBLY names an existing file,
        /// that NOMECLASSE is set, that the loaded assembly contains that type and that the type
        /// carries an ActionInfoAttribute. Each failure returns false with a message for the
        /// deployer.
        /// </summary>
        private Boolean CheckActionByName(String actionName, out String message)
        {
            try
            {
                message = string.Empty;
                DataTable dt =
                    _dbService.QuerySelect("GBKACTION",
                        "SELECT NOMEASSEMBLY, NOMECLASSE FROM GBKACTION WHERE IDACTION = :IDACTION", actionName);

                if (dt == null || dt.Rows.Count == 0)
                {
                    message =
                        $"Caro Implantador: As informações da action {actionName} não estão disponivéis, por favor execute o processo de carga destas informações.";
                    return false;
                }

                DataRow row = dt.Rows[0];

                String nomeAssembly = row["NOMEASSEMBLY"] as String;
                // File.Exists resolves a relative path against the process's current directory.
                if (String.IsNullOrWhiteSpace(nomeAssembly) || !File.Exists(nomeAssembly))
                {
                    message =
                        $"Caro Implantador: Não foi possivél identificar o arquivo dll {nomeAssembly} da action {actionName}, verifique se ele se encontra no diretório da aplicação.";
                    return false;
                }

                Assembly current = Assembly.LoadFrom(nomeAssembly);

                String fullTypeName = row["NOMECLASSE"] as String;
                if (String.IsNullOrWhiteSpace(fullTypeName))
                {
                    message =
                        $"Caro Implantador: Não foi possivél identificar o tipo {fullTypeName} da action {actionName}, verifique se a versão instalada é a versão correta.";
                    return false;
                }

                Type Atype = current.GetType(fullTypeName);
                if (Atype == null)
                {
                    message =
                        $"Caro Implantador: O identificador do objeto {fullTypeName} solicitado pela action {actionName} não existe na dll registrada, verifique se a versão instalada é a versão correta.";
                    return false;
                }

                // SingleOrDefault throws when more than one attribute is found; the catch below
                // turns that, like any load error, into false with the exception message.
                ActionInfoAttribute actionAtt =
                    (ActionInfoAttribute) Atype.GetCustomAttributes(typeof(ActionInfoAttribute), true).SingleOrDefault();

                if (actionAtt == null)
                {
                    message =
                        $"Caro Implantador: A action {fullTypeName} não atente os padrões necessários para a requisição deste serviço.";
                    return false;
                }

                return actionAtt != null;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
        
        /// <summary>
        /// Returns true when no action has the tag or its IDACTION is blank. Otherwise the menu is
        /// enabled only if the first action's permissions decode to at least one mode. Example:
        /// PERMISSOES "****" disables the menu, while NULL falls back to the default set and
        /// enables it.
        /// </summary>
        public Boolean GetMenuEnabledStateByTag(int tagMenu)
        {
            const String action = "SELECT IDACTION FROM GBKACTION WHERE TAGMENU = :TAGMENU";
            DataTable dt = _dbService.QuerySelect("GBKACTION", action, tagMenu);

            Boolean result = true;

            if (dt != null && dt.Rows.Count > 0 &&
                !String.IsNullOrWhiteSpace(dt.Rows[0]["IDACTION"] as String))
            {
                result =
                    GetPermitionFromAction(dt.Rows[0]["IDACTION"] as String)
                        .Any();
            }

            return result;
        }

        /// <summary>
        /// Resolves the action id to a type through SOLRITRABroker and does nothing when that gives
        /// null. Otherwise it copies the attribute's SecurityId into TAGMENU, inserting a row with
        /// APELIDO set to the id when none exists.
        /// </summary>
        private void UpdateActionTable(String action)
        {
            Type actionType = SOLRITRABroker.GetObjectType(action);
            if (actionType != null)
            {
                ActionInfoAttribute actionAtt = ActionInfoAttribute.GetInstanceAttribute(actionType);
                Int32 actionTagMenu = actionAtt.SecurityId;

                DataTable dtActionTagMenu =
                    _dbService.QuerySelect("GBKACTION", "SELECT TAGMENU FROM GBKACTION WHERE IDACTION = :IDACTION",
                        action);

                if (dtActionTagMenu == null || dtActionTagMenu.Rows.Count == 0)
                {
                    _dbService.QueryExec("INSERT INTO GBKACTION (IDACTION, APELIDO, TAGMENU, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON)" +
                                      "VALUES (:IDACTION, :APELIDO, :TAGMENU, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)",
                        action, action, actionTagMenu, _currentUser, _currentUser);
                }
                else
                {
                    _dbService.QueryExec("UPDATE GBKACTION SET " +
                                      "TAGMENU = :TAGMENU, RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE WHERE IDACTION = :IDACTION",
                        actionTagMenu, _currentUser, action);
                }
            }
        }
        #endregion

        #region Migração de Sistema
        /// <summary>
        /// Uses a different encoding from CastToString: '0' for not granted and '*' for granted,
        /// with slots again View, Insert, Edit, Delete. Example: [View, Delete] gives "*00*". Each
        /// check writes its own slot, so their order does not matter.
        /// </summary>
        internal String CastToSecurityString(PermitionMode[] permitions)
        {
            Char[] result = "0000".ToArray(); //permição default é 0000

            if (permitions == null) permitions = new PermitionMode[0];
            if (permitions.Contains(PermitionMode.View)) result[0] = '*';
            if (permitions.Contains(PermitionMode.Insert)) result[1] = '*';
            if (permitions.Contains(PermitionMode.Delete)) result[3] = '*';
            if (permitions.Contains(PermitionMode.Edit)) result[2] = '*'; 

            return new String(result);
        }

        /// <summary>
        /// Scans every action that has both a TAGMENU and PERMISSOES and collects the tag of each
        /// one whose string decodes to no mode, such as "****". A tag shared by several such
        /// actions is added once per row.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Int32> GetBlockedMenuTags()
        {
            System.Collections.Generic.List<Int32> tags = new System.Collections.Generic.List<Int32>();
            DataTable actions =
                _dbService.QuerySelect("TABLE", "SELECT TAGMENU, PERMISSOES FROM GBKACTION (NOLOCK)\r\n                                    WHERE TAGMENU IS NOT NULL AND\r\n                                          PERMISSOES IS NOT NULL");

            foreach (DataRow row in actions.Rows)
            {
                String perm = Convert.ToString(row[1]);
                if (!CastToPermitionModeArray(perm).Any())
                    tags.Add(Convert.ToInt32(row[0]));
            }

            return tags;
        }
        #endregion
    }
}
