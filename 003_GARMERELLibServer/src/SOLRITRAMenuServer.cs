/*
 * Loads ribbon menus from controller classes named in GMENU, merges profile, library and
 * customization pages into them, and turns them into flat APIMenu lists or per-parent cached
 * fragments for web clients. Each menu starts from a GMENU row whose "ClassName,AssemblyName"
 * GetMenu resolves by reflection; GetMenu then initializes the controller and asks it for the
 * menu. GetMenuWithPermis and GetAllMenus keep loaded menus and built fragments in the static,
 * day-long IPCache, keyed by controller string, hashed item id or a fixed name.
 * GetAuthorizedMenuItemsOfParentMenu later reads a fragment back and filters it against the user's
 * permissions. GetMenuHtml and the Web methods read GMENUHTML and GMENUCUSTOM to build HTML trees
 * and apply positions and visibility.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GARMEREL.Lib.Cache;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Classe que carrega o menu da sparta de acordo com as permissões do usuário e coligada
    /// abrvddd  => tabela do GLOBAL
    /// RMSMENU  => objeto retornado para o client
    /// menu     => variável do Tipo RMSMENU
    /// bar      => variável do tipo RMSMENURIBBONPAGE = RIBBON
    /// page     => variável do tipo RMSMENURIBBONPAGEGROUP = ITEMSGROUP
    /// group    => variável do tipo ACTIONS do MENU
    /// </summary>
    [SOLRITRAServerInfo(typeof(GARMEREL.Lib.Server.Properties.Resources), "SOLRITRAMenuServer", "G")]
    public partial class SOLRITRAMenuServer : SOLRITRAServer, IRMSMenuServer
    {
        /// <summary>
        /// Obtém o menu por módulo coligada e usuário
        /// </summary>
        /// <param name="controllerName">Nome da class e seu assembly</param>
        /// <param name="context">Contexto</param>
        /// <param name="moduleCode">Código do Módulo</param>
        /// <param name="moduleCaption">Nome do Menu</param>
        /// <param name="classNameRibbon">Nome da Class pai</param>
        /// <param name="mergeCustomModule">Informa se é de customização</param>
        /// <returns>SOLRITRAMenu</returns>
        public SOLRITRAMenu GetMenu(string controllerName, SOLRITRAContext context, string moduleCode, string moduleCaption, string classNameRibbon, bool mergeCustomModule)
        {
            InitServer();

            // controllerName must be assembly-qualified, as "Namespace.Class,Assembly".
            // Type.GetType returns null when the type or assembly cannot be found, and that
            // becomes an application exception.
            Type controllerType = Type.GetType(controllerName);
            if (controllerType == null) throw new SOLRITRAApplicationException("O SERVIÇO DE MENU INFORMADO NÃO FOI ENCONTRADO! CONTROLLER: " + controllerName);

            object controller = Activator.CreateInstance(controllerType);

            // The created instance must derive from SOLRITRAMenuBaseController; any other type
            // raises an exception after it has been constructed.
            if (controller is SOLRITRAMenuBaseController)
            {
                SOLRITRAMenuBaseController menuController = (SOLRITRAMenuBaseController)controller;
                // ModuleCode is overwritten only when a value is given, so the two-argument
                // overload keeps the controller's own code. It is set before Initialize and
                // SetParameters, and both merges run after them, before GetMenu builds the result.
                if (!String.IsNullOrEmpty(moduleCode)) menuController.ModuleCode = moduleCode;
                menuController.Initialize(context);
                menuController.SetParameters(moduleCode, moduleCaption, classNameRibbon);
                if (mergeCustomModule) menuController.MergeMenuCustomizacao();
                // Complemente o menu com as informações metadados dos formulários no banco de dados.
                menuController.MergeMenuMetadados();
                return menuController.GetMenu();
            }
            else
            {
                throw new SOLRITRAApplicationException("OCORREU UM ERRO AO CARREGAR O SERVIÇO DE MENU! CONTROLER: " + controllerName);
            }
        }

        /// <summary>
        /// Obtém o menu por nome da class e seu assemblys
        /// </summary>
        /// <param name="controllerName">Nome da class e seu assembly</param>
        /// <param name="context">Contexto</param>
        /// <returns>SOLRITRAMenu</returns>
        public SOLRITRAMenu GetMenu(string controllerName, SOLRITRAContext context)
        {
            // Passes empty module data and skips the customization merge; the metadata merge still
            // runs.
            return GetMenu(controllerName, context, string.Empty, string.Empty, string.Empty, false);
        }

        /// <summary>
        /// Obtém o menu por módulo coligada e usuário
        /// </summary>
        /// <param name="context">Contexto</param>
        /// <param name="mergeProfile">Mergeprofife indicar se o menu do profile</param>
        /// <param name="mergeCustomModule">Mergeprofife indicar se é do customizador</param>
        /// <param name="tagMenu">Codigo do módulo do menu desejavel</param>
        /// <returns>SOLRITRAMenu</returns>
        public SOLRITRAMenu GetMenu(SOLRITRAContext context, bool mergeProfile, bool mergeCustomModule, string tagMenu = null)
        {
            InitServer();

            // Only the first returned GMENU row is used, even when no tag narrows the query; an
            // empty result returns this empty SOLRITRAMenu.
            SOLRITRAMenu result = new SOLRITRAMenu();
            DataRow row = null;
            DataSet ds = new DataSet();
            string sql = @"SELECT MODULECAPTION, GMENU.CODSISTEMA, ASSEMBLYNAME, GMENU.CLASSNAME, GMENU.CLASSNAMERIBBON, GMENU.TAGMENU 
                         FROM GMENU (NOLOCK) 
                    LEFT JOIN GMODULO (NOLOCK) ON GMENU.CODSISTEMA = GMODULO.CODSISTEMA AND GMENU.CLASSNAMERIBBON = GMODULO.CLASSNAME";

            List<object> parameters = new List<object>();
            if (!String.IsNullOrEmpty(tagMenu))
            {
                // The tag is bound as the :TAGMENU parameter.
                sql += " WHERE TAGMENU = :TAGMENU";
                parameters.Add(tagMenu);
            }

            DBS.QueryFill(ds, "GMENU", sql, parameters.ToArray());

            if (ds.Tables["GMENU"].Rows.Count > 0)
            {
                row = ds.Tables["GMENU"].Rows[0];

                try
                {
                    result = GetMenu(
                        row["CLASSNAME"].ToString() + "," + row["ASSEMBLYNAME"].ToString(), context,
                        row["CODSISTEMA"].ToString().Trim(), row["MODULECAPTION"].ToString().Trim(),
                        row["CLASSNAMERIBBON"].ToString(), mergeCustomModule);

                    // Only the global menu controller gets the library pages appended here; the
                    // functionality builders in the other partial file apply MergeMenuLib by their
                    // own rule.
                    if (row["CLASSNAME"].ToString().Trim() == "GARMEREL.Glb.Server.GlbMenuController") MergeMenuLib(ref result);

                    // Convert.ToInt32 throws for a non-numeric TAGMENU, and that throw lands in
                    // the catch below.
                    result.TagMenu = Convert.ToInt32(row["TAGMENU"]);

                    if (mergeProfile) MergeProfile(ref result, context);
                }
                catch (Exception ex)
                {
                    // A placeholder menu is assigned and then the exception is rethrown, so
                    // callers receive the error and not the placeholder.
                    result = new SOLRITRAMenu();
                    result.ModuleCaption = row["MODULECAPTION"].ToString().Trim();
                    result.Pages.Add(new SOLRITRAMenuRibbonPage { Name = ex.Message.ToString() });
                    throw;
                }
            }
            ds.Dispose();

            return result;

        }

        /// <summary>
        /// Obtém o menu por módulo coligada e usuário pela tag de menu
        /// </summary>
        /// <param name="context">Contexto</param>
        /// <param name="mergeProfile">Mergeprofife indicar se o menu do profile</param>
        /// <param name="mergeCustomModule">Mergeprofife indicar se é do customizador</param>
        /// <param name="tagMenu">Codigo do módulo do menu desejavel</param>
        /// <returns>SOLRITRAMenu</returns>
        public virtual SOLRITRAMenu GetFunctionalityBasedMenu(SOLRITRAContext context, bool mergeProfile, bool mergeCustomModule, string tagMenu)
        {
            // Virtual so a subclass can change how GetAllFunctionalities and
            // GetFunctionalitiesByModule load a module's menu; by default it is the tag-filtered
            // GetMenu.
            return GetMenu(context, mergeProfile, mergeCustomModule, tagMenu);
        }

        /// <summary>
        /// Obtém o menu por módulo coligada e usuário
        /// </summary>
        /// <param name="context">Contexto</param>
        /// <param name="type">Tipo do menu</param>
        /// <returns>List<SOLRITRAMenu></returns>
        public List<SOLRITRAMenu> GetMenusCadastrados(SOLRITRAContext context, SOLRITRAMenuServerTypeEnum type)
        {
            // Defaults to merging the profile pages into every menu.
            return GetMenusCadastrados(context, type, true);
        }

        /// <summary>
        /// Obtém o menu por módulo coligada e usuário
        /// </summary>
        /// <param name="context">Contexto</param>
        /// <param name="type">Tipo do menu</param>
        /// <param name="mergeProfile">informar se fará o Profile</param>
        /// <returns>List<SOLRITRAMenu></returns>
        public List<SOLRITRAMenu> GetMenusCadastrados(SOLRITRAContext context, SOLRITRAMenuServerTypeEnum type, bool mergeProfile)
        {
            InitServer();

            List<SOLRITRAMenu> result = new List<SOLRITRAMenu>();
            using (DataSet ds = new DataSet())
            {
                string sql = @"SELECT MODULECAPTION, GMENU.CODSISTEMA, ASSEMBLYNAME, GMENU.CLASSNAME, GMENU.CLASSNAMERIBBON, GMENU.TAGMENU 
                         FROM GMENU (NOLOCK) 
                    LEFT JOIN GMODULO (NOLOCK) ON GMENU.CODSISTEMA = GMODULO.CODSISTEMA AND GMENU.CLASSNAMERIBBON = GMODULO.CLASSNAME ";
                // ALL drops the WHERE clause; any other type filters on that enum value's code.
                if (type != SOLRITRAMenuServerTypeEnum.ALL) sql += string.Format(" WHERE MENUTYPE = {0}", SOLRITRAEnum<SOLRITRAMenuServerTypeEnum>.Code(type));

                sql += " ORDER BY TAGMENU";

                DBS.QueryFill(ds, "GMENU", sql);

                foreach (DataRow row in ds.Tables["GMENU"].Rows)
                {
                    // Each row is loaded on its own. A failure is replaced by a menu that carries
                    // the row's names and a page whose Name holds the exception message, so the
                    // result keeps one entry per row, in TAGMENU order.
                    try
                    {
                        SOLRITRAMenu menu = GetMenu(
                            row["CLASSNAME"].ToString() + "," + row["ASSEMBLYNAME"].ToString(), context,
                            row["CODSISTEMA"].ToString().Trim(), row["MODULECAPTION"].ToString().Trim(),
                            row["CLASSNAMERIBBON"].ToString(), false);

                        if (row["CLASSNAME"].ToString().Trim() == "GARMEREL.Glb.Server.GlbMenuController") MergeMenuLib(ref menu);

                        menu.TagMenu = Convert.ToInt32(row["TAGMENU"]);

                        // Profile pages are added after the library pages, so they come last in
                        // the menu.
                        if (mergeProfile) MergeProfile(ref menu, context);

                        result.Add(menu);
                    }
                    catch (Exception ex)
                    {
                        SOLRITRAMenu menu = new SOLRITRAMenu();

                        menu.ClassName = SOLRITRAConvert.ToString(row["CLASSNAME"]).Trim();
                        menu.AssemblyName = SOLRITRAConvert.ToString(row["ASSEMBLYNAME"]).Trim();
                        menu.ModuleCaption = SOLRITRAConvert.ToString(row["MODULECAPTION"]).Trim();
                        menu.ClassNameRibbon = SOLRITRAConvert.ToString(row["CLASSNAMERIBBON"]).Trim();

                        menu.Pages.Add(new SOLRITRAMenuRibbonPage { Name = ex.Message.ToString() });
                        result.Add(menu);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Obtém o menu pelo SOLRITRAContext
        /// </summary>
        /// <param name="context">Informações do contexto</param>
        /// <returns>SOLRITRAMenu</returns>
        public List<SOLRITRAMenu> GetMenusCadastrados(SOLRITRAContext context)
        {
            return GetMenusCadastrados(context, SOLRITRAMenuServerTypeEnum.ALL);
        }

        /// <summary>
        /// Merge o profile ja obtido no sparta com outros itens do tipo Profile.
        /// </summary>
        /// <param name="menu">Menu em Memoria</param>
        /// <param name="context">Contexto</param>
        private void MergeProfile(ref SOLRITRAMenu menu, SOLRITRAContext context)
        {
            // Looks up a PROFILER-type GMENU row in the menu's own assembly; when one exists, that
            // controller's pages are appended to this menu.
            string controllerCustom = DBS.QueryValue(string.Empty, string.Format("SELECT CLASSNAME FROM GMENU WHERE ASSEMBLYNAME = :ASSEMBLYNAME AND MENUTYPE = {0}", SOLRITRAEnum<SOLRITRAMenuServerTypeEnum>.Code(SOLRITRAMenuServerTypeEnum.PROFILER)), menu.AssemblyName).ToString();
            if (!string.IsNullOrEmpty(controllerCustom))
            {
                SOLRITRAMenu menuCustom = GetMenu($"{controllerCustom},{menu.AssemblyName}", context);
                foreach (SOLRITRAMenuRibbonPage page in menuCustom.Pages) menu.Pages.Add(page);
            }

            if (Type.GetType("GARMEREL.Lib.Client.LibProfileController, GARMEREL.Lib.Client") == null) return; // como em MergeMenuLib: sem o assembly do cliente não há menu de perfil a juntar
            // The library profile pages come after the assembly's own profile pages, so pages end
            // in this order: menu, custom profile, library profile.
            SOLRITRAMenu menuProfile = GetMenu("GARMEREL.Lib.Client.LibProfileController, GARMEREL.Lib.Client", context);
            foreach (SOLRITRAMenuRibbonPage page in menuProfile.Pages) menu.Pages.Add(page);
        }

        /// <summary>
        /// Merge o menu Global com os itens vindo do Lib.
        /// </summary>
        /// <param name="menu">Menu em Memoria</param>
        private void MergeMenuLib(ref SOLRITRAMenu menuGlobais)
        {
            // Nothing is appended when the client assembly cannot be loaded.
            Type controllerType = Type.GetType("GARMEREL.Lib.Client.LibMenuController, GARMEREL.Lib.Client");

            if (controllerType != null)
            {
                object controller = Activator.CreateInstance(controllerType);
                SOLRITRAMenu menuLibGlobais = null;

                if (controller is SOLRITRAMenuBaseController)
                {
                    // This controller is used without Initialize or SetParameters, unlike in
                    // GetMenu(controllerName, ...), and its pages go after the existing ones.
                    SOLRITRAMenuBaseController menuController = (SOLRITRAMenuBaseController)Activator.CreateInstance(controllerType);
                    menuLibGlobais = menuController.GetMenu();
                }
                if (menuLibGlobais != null)
                {
                    foreach (SOLRITRAMenuRibbonPage pageLibGlobal in menuLibGlobais.Pages) menuGlobais.Pages.Add(pageLibGlobal);
                }
            }
        }

        /// <summary>
        /// Joins the parent id and the company: ("abc", 3) gives "abc|3", while a null, zero or
        /// negative company gives just "abc".
        /// </summary>
        private static string GetCacheKey(string parentId, int? codColigada)
        {
            string key = parentId;
            if (codColigada > 0)
                key = parentId + "|" + codColigada;
            return key;
        }

        /// <summary>
        /// For every module the user may open, adds a "group" entry and caches that module's page
        /// fragment under the module's hashed id. When parentID is given, it also caches fragments
        /// for all pages, groups and items, and then returns only the permitted children of
        /// parentID instead of the module list. Returns an empty menu when the user has no
        /// permitted module.
        /// </summary>
        public APIMenu GetMenuWithPermis(SOLRITRAContext context, string[] tagsMenu, string parentID = "")
        {
            SOLRITRAMenu menu = new SOLRITRAMenu();
            APIMenu apiMenu = new APIMenu();
            // Returns only active modules for which the user has a GPERMIS row, narrowed to the
            // given tags when any are passed (see GetUserPermiss).
            DataTable dt = GetUserPermiss(context.CodColigada, context.CodUsuario, tagsMenu);
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    string codeController = "";
                    codeController = $@"{dr["CLASSNAME"]},{dr["ASSEMBLYNAME"]}";
                    // Tipo do menu Profiler, Web ou Win
                    var customObj = CheckMenuType(SOLRITRAConvert.ToInt32(dr["MENUTYPE"]));
                    var tagMenu = dr["TAGMENU"];

                    // The first request for a controller loads its menu and caches it. Later rows
                    // and calls reuse that cached object, which was built with the first caller's
                    // context.
                    if (!IPCache.Contains<SOLRITRAMenu>(codeController))
                    {
                        try
                        {
                            // Profile merge is off and customization merge is on.
                            menu = GetMenu(context, false, true, SOLRITRAConvert.ToString(tagMenu));
                        }
                        catch
                        {
                            Trace.WriteLine(string.Format(
                                GARMEREL.Lib.Server.Properties.Resources.SLibErroAoCarregarMenu,
                                dr["MODULECAPTION"].ToString(),
                                tagMenu.ToString(),
                                codeController));
                            // A module that fails to load is traced and its row skipped, so it
                            // gets no entry and no cached fragments.
                            continue;
                        }
                        
                        // Coloca o menu em Cache para melhorar a performance na próxima consulta
                        createCache(codeController, menu);
                    }
                    else
                    {
                        // Recupera o menu do cache
                        menu = createCache(codeController, menu);
                    }

                    // The same hash that GetAllFunctionalities uses for module roots, so ids line
                    // up between both outputs.
                    string id = GetId(menu, menu.ModuleCode, menu.ClassName);
                    apiMenu.MenuItems.Add(new APIMenuItem
                    {
                        Id = id,
                        Name = menu.ModuleCaption,
                        Type = "group",
                        Custom = customObj,
                        TagMenu = SOLRITRAConvert.ToString(SOLRITRAConvert.ToInt32(tagMenu)),
                        CompanyId = context.CodColigada
                    });

                    // Obtenção das páginas e dos grupos de páginas.
                    var _apiMenu = GetApiPageMenu(menu, customObj, context);
                    // Caches this module's pages under the module id for the current company; once
                    // a company has a fragment under that id, later fragments are ignored.
                    PutItemsOnCache(_apiMenu, customObj, context, id);

                    if (!String.IsNullOrEmpty(parentID))
                    {
                        // Caches the children of every page, group and group item, so that
                        // parentID can be any of those levels as well as a module.
                        CreateAndCacheMenu(menu, customObj, context.CodColigada);
                    }
                }

                if (!String.IsNullOrEmpty(parentID))
                {
                    // Reads the fragment cached under parentID for this company and keeps only the
                    // items the user is permitted to see.
                    apiMenu = GetAuthorizedMenuItemsOfParentMenu(context, parentID);
                }
            }

            return apiMenu;
        }

        public APIMenu GetMenuWithPermis(SOLRITRAContext context, string parentID = "")
        {
            // Calls the main overload with no tag filter, so every permitted module is included.
            return GetMenuWithPermis(context, null, parentID);
        }

        /// <summary>
        /// Mantém todos os menus de um menu pai na memória.
        /// </summary>
        /// <param name="_apiMenu"></param>
        /// <param name="customObj"></param>
        /// <param name="context"></param>
        /// <param name="parentID"></param>
        private void PutItemsOnCache(APIMenu _apiMenu, object customObj, SOLRITRAContext context, string parentID)
        {
            // The key is the parent's hashed id and the value is a list of (company code text,
            // fragment) pairs. A company that is already present keeps its first fragment, and
            // later fragments for it are ignored while the entry stays cached.
            if (!IPCache.Contains<List<KeyValuePair<string, APIMenu>>>(parentID))
            {
                List<KeyValuePair<string, APIMenu>> apiMenuList = new List<KeyValuePair<string, APIMenu>>();
                apiMenuList.Add(new KeyValuePair<string, APIMenu>(context.CodColigada.ToString(), _apiMenu));
                IPCache.Put(parentID, apiMenuList);
            }
            else
            {
                List<KeyValuePair<string, APIMenu>> apiMenuList = IPCache.Get<List<KeyValuePair<string, APIMenu>>>(parentID);
                if (!apiMenuList.Any(p => p.Key.Equals(context.CodColigada.ToString(), StringComparison.InvariantCultureIgnoreCase)))
                {
                    apiMenuList.Add(new KeyValuePair<string, APIMenu>(context.CodColigada.ToString(), _apiMenu));
                    IPCache.Put(parentID, apiMenuList);
                }
            }
        }

        /// <summary>
        /// One "group" entry per page, with the menu type text and the company but without the
        /// groups below it.
        /// </summary>
        private APIMenu GetApiPageMenu(SOLRITRAMenu menu, object customObj, SOLRITRAContext context)
        {
            var apiMenu = new APIMenu();
            foreach (SOLRITRAMenuRibbonPage page in menu.Pages)
            {
                string id = GetId(page, menu.ModuleCode, menu.ClassName);
                apiMenu.MenuItems.Add(new APIMenuItem
                {
                    Id = id,
                    Name = page.Text,
                    Type = "group",
                    Custom = customObj,
                    TagMenu = page.Tag,
                    CompanyId = context.CodColigada
                });
            }
            return apiMenu;
        }

        /// <summary>
        /// Cria e insere na memória os grupos do menu (RIBBOON).
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="customObj"></param>
        /// <param name="codColigada"></param>
        private void CreateAndCacheMenu(SOLRITRAMenu menu, object customObj, int? codColigada)
        {
            // Walks pages, their groups and the groups' items, caching under each one's id the
            // list of its direct children. Items further down are listed as children but get no
            // fragment of their own.
            foreach (SOLRITRAMenuRibbonPage page in menu.Pages)
            {
                CreateAndCachePageMenu(menu, customObj, page, codColigada);

                foreach (SOLRITRAMenuRibbonPageGroup pageGroup in page.Groups)
                {
                    CreateAndCachePageGroupMenu(menu, customObj, pageGroup, codColigada);

                    foreach (SOLRITRAMenuItem pageGroupItem in pageGroup.Items)
                    {
                        CreateAndCachePageGroupItemMenu(menu, customObj, pageGroupItem, codColigada);
                    }
                }
            }
        }

        /// <summary>
        /// Percorre as páginas de um menu do tipo SOLRITRAMenu e extraí as informações dos itens-grupos dos 
        /// grupos-páginas no menu. Em sequência, os itens são inseridos em cache.
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="customObj"></param>
        /// <param name="pageGroupItem"></param>
        /// <param name="codColigada"></param>
        private void CreateAndCachePageGroupItemMenu(SOLRITRAMenu menu, object customObj, SOLRITRAMenuItem pageGroupItem, int? codColigada)
        {
            // An item with no sub-items still has an empty fragment cached under its id.
            APIMenu _apiMenu = GetPageGroupItemAndSubItems(menu, pageGroupItem, customObj, codColigada);
            string id = GetId(pageGroupItem, menu.ModuleCode, menu.ClassName);
            // The new context carries only the company code, which is all PutItemsOnCache reads.
            PutItemsOnCache(_apiMenu, customObj, new SOLRITRAContext { CodColigada = codColigada.Value }, id);
        }

        /// <summary>
        /// Percorre as páginas de um menu do tipo SOLRITRAMenu e extraí as informações dos grupos de páginas 
        /// no menu. Em sequência, os itens são inseridos em cache.
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="customObj"></param>
        /// <param name="pageGroup"></param>
        /// <param name="codColigada"></param>
        private void CreateAndCachePageGroupMenu(SOLRITRAMenu menu, object customObj, SOLRITRAMenuRibbonPageGroup pageGroup, int? codColigada)
        {
            var apiMenu = new APIMenu();
            var pageGroupItems = ExtractAndCachePageGroupItems(menu, pageGroup, customObj, codColigada);
            apiMenu.MenuItems.AddRange(pageGroupItems);

            string id = GetId(pageGroup, menu.ModuleCode, menu.ClassName);
            PutItemsOnCache(apiMenu, customObj, new SOLRITRAContext { CodColigada = codColigada.Value }, id);
        }

        /// <summary>
        /// Percorre as páginas de um menu do tipo SOLRITRAMenu e extraí as informações 
        /// dos itens-grupos dos grupos-pagians no menu .
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="customObj"></param>
        /// <param name="page"></param>
        /// <param name="codColigada"></param>
        private void CreateAndCachePageMenu(SOLRITRAMenu menu, object customObj, SOLRITRAMenuRibbonPage page, int? codColigada)
        {
            var apiMenu = new APIMenu();
            var pageGroups = ExtractAndCachePageGroups(menu, page, customObj, codColigada);
            apiMenu.MenuItems.AddRange(pageGroups);


            string id = GetId(page, menu.ModuleCode, menu.ClassName);
            PutItemsOnCache(apiMenu, customObj, new SOLRITRAContext { CodColigada = codColigada.Value }, id);
        }

        /// <summary>
        /// One "group" entry per group of the page, each with its own tag and the company code.
        /// </summary>
        private IEnumerable<APIMenuItem> ExtractAndCachePageGroups(SOLRITRAMenu menu, SOLRITRAMenuRibbonPage page,
            object customObj, int? codColigada)
        {
            var pageGroups = new List<APIMenuItem>(page.Groups.Count);

            foreach (SOLRITRAMenuRibbonPageGroup group in page.Groups)
            {
                string id = GetId(group, menu.ModuleCode, menu.ClassName);
                pageGroups.Add(new APIMenuItem
                {
                    Id = id,
                    Name = group.Text,
                    Type = "group",
                    Custom = customObj,
                    TagMenu = group.Tag,
                    CompanyId = codColigada
                });
            }

            return pageGroups;
        }

        private IEnumerable<APIMenuItem> ExtractAndCachePageGroupItems(SOLRITRAMenu menu,
    SOLRITRAMenuRibbonPageGroup pageGroup, object apiCustomInfo, int? codColigada)
        {
            var apiMenuItems = new List<APIMenuItem>(pageGroup.Items.Count);

            foreach (SOLRITRAMenuItem groupMenuItem in pageGroup.Items)
            {
                string id = GetId(groupMenuItem, menu.ModuleCode, menu.ClassName);
                // An item with no action name is a "group" that holds further items; an item with
                // an action is a "routine".
                string type = string.IsNullOrEmpty(groupMenuItem.ActionName) ? "group" : "routine";

                apiMenuItems.Add(new APIMenuItem
                {
                    Id = id,
                    Name = groupMenuItem.Text,
                    Type = type,
                    Custom = apiCustomInfo,
                    TagMenu = groupMenuItem.Tag,
                    CompanyId = codColigada
                });
            }

            return apiMenuItems;
        }

        /// <summary>
        /// Cria o menu para uma determinado item do grupo de página contido em uma página de um menu.
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="groupMenuItem"></param>
        /// <param name="apiCustomInfo"></param>
        /// <param name="codColigada"></param>
        /// <returns></returns>
        private APIMenu GetPageGroupItemAndSubItems(SOLRITRAMenu menu, SOLRITRAMenuItem groupMenuItem, object apiCustomInfo, int? codColigada)
        {
            var apiMenu = new APIMenu();

            if (groupMenuItem.Items.Count > 0)
            {
                var subItems = ExtractSubItems(menu, groupMenuItem, apiCustomInfo, codColigada);
                apiMenu.MenuItems.AddRange(subItems);
            }

            return apiMenu;
        }

        /// <summary>
        /// Extrai os subitens de um menu do tipo SOLRITRAMenuItem.
        /// </summary>
        /// <param name="menu"></param>
        /// <param name="menuItem"></param>
        /// <param name="apiCustomInfo"></param>
        /// <param name="codColigada"></param>
        /// <returns></returns>
        private IEnumerable<APIMenuItem> ExtractSubItems(SOLRITRAMenu menu, SOLRITRAMenuItem menuItem, object apiCustomInfo, int? codColigada)
        {
            // Only direct sub-items are taken, and each is typed "routine" whatever its action
            // name.
            var apiMenuItems = new List<APIMenuItem>(menuItem.Items.Count);
            foreach (SOLRITRAMenuItem groupMenuItem in menuItem.Items)
            {
                string id = GetId(groupMenuItem, menu.ModuleCode, menu.ClassName);
                apiMenuItems.Add(new APIMenuItem
                {
                    Id = id,
                    Name = groupMenuItem.Text,
                    Type = "routine",
                    Custom = apiCustomInfo,
                    TagMenu = groupMenuItem.Tag,
                    CompanyId = codColigada
                });
            }

            return apiMenuItems;
        }

        /// <summary>
        /// Obtém da memória todos os menus-item de um menu pai, e então, 
        /// cruza-os com aqueles associados aos usuários do sistema.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="parentID"></param>
        /// <returns></returns>
        private static APIMenu GetAuthorizedMenuItemsOfParentMenu(SOLRITRAContext context, string parentID)
        {
            // Returns an empty menu when nothing is cached under parentID. Otherwise it picks this
            // company's fragment and keeps only the items whose tag, taken as an integer, is a key
            // in the user's permission dictionary.
            if (IPCache.Contains<List<KeyValuePair<string, APIMenu>>>(parentID))
            {
                var permissoesUsuario = LoadUserPermissions(context);

                var sobreposicaoMenuItens = new APIMenu
                {
                    MenuItems = new List<APIMenuItem>()
                };

                APIMenu menuAPIpai = new APIMenu();
                List<KeyValuePair<string, APIMenu>> apiMenuList = IPCache.Get<List<KeyValuePair<string, APIMenu>>>(parentID);
                if (apiMenuList != null)
                {
                    if (apiMenuList.Count > 0)
                        menuAPIpai = apiMenuList.Find(p => p.Key.Equals(context.CodColigada.ToString(), StringComparison.InvariantCultureIgnoreCase)).Value;

                    if (menuAPIpai == null)
                        menuAPIpai = new APIMenu();

                    foreach (var menuItem in menuAPIpai.MenuItems)
                    {
                        if (permissoesUsuario.ContainsKey(SOLRITRAConvert.ToInt32(menuItem.TagMenu)))
                        {
                            sobreposicaoMenuItens.MenuItems.Add(menuItem);
                        }
                    }

                    return sobreposicaoMenuItens;
                }
            }

            return new APIMenu();
        }


        /// <summary>
        /// Consulta as permissões dos menus que o usuário possui
        /// </summary>
        /// <param name="context">Contexto</param>
        /// <returns></returns>
        private static Dictionary<int, string> LoadUserPermissions(SOLRITRAContext context)
        {
            Dictionary<int, string> loginServer = new Dictionary<int, string>();
            // The login server is created through the broker for this call and disposed right
            // after, and its answer is keyed by integer menu tag.
            using (IRMSLoginServer dbs = SOLRITRABroker.CreateServer<IRMSLoginServer>("SOLRITRALoginServer"))
            {
                loginServer = dbs.GetSecurityInfos(context.CodColigada, context.CodUsuario);
            }
            return loginServer;
        }

        /// <summary>
        /// Obtém todos os menus
        /// </summary>
        /// <returns>APIMenu</returns>
        public APIMenu GetAllMenus()
        {
            InitServer();

            string cacheKey = "TODOSMENUS";
            if (IPCache.Contains<APIMenu>(cacheKey)) return IPCache.Get<APIMenu>(cacheKey);

            string codeSQL = $@"SELECT GMODULO.MODULECAPTION,GMODULO.CODSISTEMA,GMENU.CLASSNAMERIBBON,GMENU.ASSEMBLYNAME,GMENU.CLASSNAME,
                            GMENU.MENUTYPE,GMENU.TAGMENU 
                     FROM GMENU(NOLOCK)
                     LEFT JOIN GMODULO (NOLOCK) ON GMODULO.CODSISTEMA = GMENU.CODSISTEMA AND GMODULO.CLASSNAME = GMENU.CLASSNAMERIBBON 
                     WHERE  GMENU.MENUTYPE in ({(int)SOLRITRAMenuServerTypeEnum.WIN},{(int)SOLRITRAMenuServerTypeEnum.WEB},{(int)SOLRITRAMenuServerTypeEnum.PROFILER})
                     ORDER BY GMODULO.CODSISTEMA,GMODULO.MODULECAPTION";

            var dt = DBS.QuerySelect("GMENU", codeSQL);
            APIMenu apiMenu = new APIMenu();

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    SOLRITRAMenu menu = null;

                    string codeController;

                    // Codigo para reconhecimento do menu marcado para cache
                    codeController = $@"{dr["CLASSNAME"]},{dr["ASSEMBLYNAME"]}";
                    string codSistema = dr["CODSISTEMA"].ToString().Trim();

                    // A null result means the menu is not cached yet, and it is loaded below.
                    menu = createCache(codeController, menu);

                    if (menu == null)
                    {
                        try
                        {
                            menu = GetMenu(new SOLRITRAContext(), true, true, SOLRITRAConvert.ToString(dr["TAGMENU"])?.Trim());

                            // For a freshly loaded MENUTYPE 0 module, library pages are appended
                            // when the system is not "G", an extra "routine" entry is added, and
                            // the menu is cached.
                            if (SOLRITRAConvert.ToInt32(dr["MENUTYPE"], -1) == 0)
                            {
                                if (codSistema != "G")
                                {
                                    MergeMenuLib(ref menu);
                                }

                                // Horas abertura do sistema
                                int codTime = codSistema[0] + 800000112 - 65;
                                // The tag is the character code of the system's first letter plus
                                // a fixed offset, so each first letter gives a different value:
                                // "G" (71) gives 800000118.
                                apiMenu.MenuItems.Add(new APIMenuItem()
                                {
                                    CodSistema = codSistema,
                                    Type = "routine",
                                    Name = menu.ModuleCaption,
                                    Custom = CheckMenuType((int)SOLRITRAMenuServerTypeEnum.WEB),
                                    TagMenu = SOLRITRAConvert.ToString(codTime)
                                });

                                createCache(codeController, menu);
                            }
                        }
                        catch
                        {
                            // A module that fails to load is traced and skipped, and adds nothing
                            // to the list.
                            Trace.WriteLine(string.Format(Properties.Resources.SLibErroAoCarregarMenu,
                                dr["MODULECAPTION"].ToString(),
                                dr["TAGMENU"].ToString(),
                                codeController));
                            continue;
                        }
                    }

                    // The module entry comes first, then pages, groups, group items and up to
                    // three further item levels, all appended depth-first to the one flat list;
                    // items below that depth are not listed.
                    string id = GetId(menu, menu.ModuleCode, menu.ClassName);
                    apiMenu.MenuItems.Add(new APIMenuItem
                    {
                        CodSistema = dr["CODSISTEMA"].ToString(),
                        Id = id,
                        Name = menu.ModuleCaption,
                        Type = "group",
                        TagMenu = SOLRITRAConvert.ToString(SOLRITRAConvert.ToInt32(dr["TAGMENU"]))
                    });

                    // Monta o menu com página, grupo de página, grupo de item e iten  
                    foreach (SOLRITRAMenuRibbonPage page in menu.Pages)
                    {
                        string idPage = GetId(page, menu.ModuleCode, menu.ClassName);
                        apiMenu.MenuItems.Add(new APIMenuItem
                        {
                            CodSistema = dr["CODSISTEMA"].ToString(),
                            Id = idPage,
                            Name = page.Text,
                            Type = "group",
                            TagMenu = page.Tag
                        });

                        foreach (SOLRITRAMenuRibbonPageGroup group in page.Groups)
                        {
                            string idGroup = GetId(group, menu.ModuleCode, menu.ClassName);
                            apiMenu.MenuItems.Add(new APIMenuItem
                            {
                                CodSistema = dr["CODSISTEMA"].ToString(),
                                Id = idGroup,
                                Name = group.Text,
                                Type = "group",
                                TagMenu = group.Tag
                            });

                            foreach (SOLRITRAMenuItem item in group.Items)
                            {
                                string idGroupItem = GetId(item, menu.ModuleCode, menu.ClassName);
                                // From here on, Custom holds the item's action name rather than
                                // the menu type text used elsewhere.
                                string typeGroupItem = string.IsNullOrEmpty(item.ActionName) ? "group" : "routine";

                                apiMenu.MenuItems.Add(new APIMenuItem
                                {
                                    CodSistema = dr["CODSISTEMA"].ToString(),
                                    Id = idGroupItem,
                                    Name = item.Text,
                                    Type = typeGroupItem,
                                    Custom = item.ActionName,
                                    TagMenu = item.Tag
                                });

                                foreach (SOLRITRAMenuItem itemSub in item.Items)
                                {
                                    string idItem = GetId(itemSub, menu.ModuleCode, menu.ClassName);
                                    string type = string.IsNullOrEmpty(itemSub.ActionName) ? "group" : "routine";

                                    apiMenu.MenuItems.Add(new APIMenuItem
                                    {
                                        CodSistema = dr["CODSISTEMA"].ToString(),
                                        Id = idItem,
                                        Name = itemSub.Text,
                                        Type = type,
                                        Custom = itemSub.ActionName,
                                        TagMenu = itemSub.Tag
                                    });

                                    foreach (SOLRITRAMenuItem itemSub3 in itemSub.Items)
                                    {
                                        string idItem3 = GetId(itemSub3, menu.ModuleCode, menu.ClassName);
                                        string type3 = string.IsNullOrEmpty(itemSub3.ActionName) ? "group" : "routine";

                                        apiMenu.MenuItems.Add(new APIMenuItem
                                        {
                                            CodSistema = dr["CODSISTEMA"].ToString(),
                                            Id = idItem3,
                                            Name = itemSub3.Text,
                                            Type = type3,
                                            Custom = itemSub3.ActionName,
                                            TagMenu = itemSub3.Tag
                                        });

                                        foreach (SOLRITRAMenuItem itemSub4 in itemSub3.Items)
                                        {
                                            string idItem4 = GetId(itemSub4, menu.ModuleCode, menu.ClassName);
                                            string type4 = string.IsNullOrEmpty(itemSub4.ActionName) ? "group" : "routine";

                                            apiMenu.MenuItems.Add(new APIMenuItem
                                            {
                                                CodSistema = dr["CODSISTEMA"].ToString(),
                                                Id = idItem4,
                                                Name = itemSub4.Text,
                                                Type = type4,
                                                Custom = itemSub4.ActionName,
                                                TagMenu = itemSub4.Tag
                                            });

                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }

            // MenuCount records the list length at build time.
            apiMenu.MenuCount = apiMenu.MenuItems.Count();
            // Stored only if nothing is cached under the key yet.
            createCache(cacheKey, apiMenu);

            return apiMenu;
        }

        /// <summary>
        /// Retorna o tipo do menu com base no codigo de tipo
        /// </summary>
        /// <param name="menuType"></param>
        /// <returns></returns>
        public string CheckMenuType(int menuType)
        {
            // WIN maps to "Win" and WEB to "Web"; every other code, including unknown ones, maps
            // to "Profile".
            string type = "";
            if (SOLRITRAConvert.ToInt32(menuType) == (int)SOLRITRAMenuServerTypeEnum.WIN)
            {
                type = "Win";
            }
            else if (SOLRITRAConvert.ToInt32(menuType) == (int)SOLRITRAMenuServerTypeEnum.WEB)
            {
                type = WEB;
            }
            else
            {
                type = PROFILER;
            }

            return type;
        }

        /// <summary>
        ///  Utilizado hoje para efetiar o crypt da informação TagMenu + ModuleCode + ClassName
        ///  <para>Se informar o parametro baseID: </para>
        ///  <para> - É considerado fixo e não gera o ID para qualquer valor dos parametros </para>
        ///  <para> - Quando string empty ou whitespace, gera o ID na mesma hora </para>
        ///  <para>Se não informar baseID, gera a identificação na mesma hora.</para> 
        ///  <para>Método disponibilziado pro web-services</para>
        /// </summary>
        /// <param name="baseId"></param>
        /// <returns></returns>
        public string NewId(string baseId = "")
        {
            // Empty text, whitespace or "0" yields a fresh random GUID of 32 hex digits without
            // hyphens, different on each call. Any other text yields the MD5 of its UTF-8 bytes,
            // so equal input always gives an equal id.
            if (string.IsNullOrWhiteSpace(baseId) || baseId == "0") return System.Guid.NewGuid().ToString().Replace("-", "");

            using (var hash = System.Security.Cryptography.MD5.Create())
            {
                var bytes = hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(baseId));
                // Each of the 16 digest bytes becomes two lowercase hex digits, so 0x0A becomes
                // "0a" and the id is 32 characters long.
                return bytes.Select(b => b.ToString("x2")).Aggregate((a, b) => a + b);
            }
        }

        private string GetId(SOLRITRAMenu dynamicMenuItem, string moduleCode, string className)
        {
            // If TagMenu converts to "0" and both codes are empty, the input is "0" and NewId
            // returns a random id.
            return NewId(Convert.ToString(dynamicMenuItem.TagMenu) + moduleCode + className);
        }
        private string GetId(SOLRITRAMenuItem dynamicMenuItem, string moduleCode, string className)
        {
            // Items also add their name, action name and action parameters, so two items that
            // share tag and name but open different actions get different ids.
            return NewId(dynamicMenuItem.Tag + moduleCode + className + dynamicMenuItem.Name + dynamicMenuItem.ActionName + dynamicMenuItem.ActionParameters);
        }
        private string GetId(SOLRITRAMenuBase dynamicMenuItem, string moduleCode, string className)
        {
            // Pages and groups hash their tag, the module code, the class name and their own name.
            return NewId(dynamicMenuItem.Tag + moduleCode + className + dynamicMenuItem.Name);
        }

        /// <summary>
        /// Select retorna dataTable com menus para usuario
        /// </summary>
        /// <param name="codColigada"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        /// <remarks>
        /// Método que traz os menus com previlégios. Antes de modificar esse código, 
        /// verifique se o método SOLRITRAPartVSAgendaColigada.GetMenusComPrivilegio(string codUsuario, int codColigada) 
        /// no GARMEREL.Server é rechamado na funcionalidade do truck. Caso seja, buscar os problemas. 
        /// </remarks>
        public DataTable GetUserPermiss(int codColigada, string user, string[] tagsMenu)
        {
            bool hasCodColigada = codColigada > 0;
            bool hasTagsMenu = tagsMenu != null && tagsMenu.Length > 0;

            InitServer();
            // Both variants bind the user as :1; the Oracle text limits rows with ROWNUM instead
            // of TOP. Whichever is chosen sits inside an EXISTS, so only whether a matching row
            // exists matters.
            string columnCompany = "SELECT TOP 1 1 FROM  GPERMIS (NOLOCK) WHERE GPERMIS.CODSISTEMA = GMODULO.CODSISTEMA AND GPERMIS.CODUSUARIO = :1";
            string columnCompanyOracle = "SELECT 1 FROM  GPERMIS (NOLOCK) WHERE GPERMIS.CODSISTEMA = GMODULO.CODSISTEMA AND GPERMIS.CODUSUARIO = :1 AND ROWNUM = 1";

            if (hasCodColigada)
            {
                columnCompany += " AND GPERMIS.CODCOLIGADA = :2";
                columnCompanyOracle += " AND GPERMIS.CODCOLIGADA = :2";
            }

            if (hasTagsMenu)
            {
                // One placeholder per tag: two tags give " AND GMENU.TAGMENU IN
                // (:tagMenu0,:tagMenu1)". The condition lies inside the EXISTS and refers to the
                // outer GMENU row.
                string parameters = String.Join(",", tagsMenu.Select((x, i) => $":tagMenu{i}"));
                string condition = $" AND GMENU.TAGMENU IN ({parameters})";
                columnCompany += condition;
                columnCompanyOracle += condition;
            }

            // Keeps active modules whose PERMISSOES is null or 'S', of WIN or WEB type, for which
            // the user has a permission row, ordered by segment, system and caption.
            string codeSQL = $@"SELECT GMODULO.IDSEGMENTO,GSEGMENTO.SEGMENTOCAPTION,GMODULO.LOADORDER,GMODULO.MODULECAPTION,
                            GMODULO.ACTIVE,GMODULO.CODSISTEMA,GMENU.CLASSNAMERIBBON,GMENU.ASSEMBLYNAME,GMENU.CLASSNAME,GMENU.MENUTYPE,GMENU.TAGMENU
                     FROM GMODULO(NOLOCK)
                     LEFT JOIN GMENU (NOLOCK) ON GMODULO.CLASSNAME = GMENU.CLASSNAMERIBBON AND GMODULO.CODSISTEMA = GMENU.CODSISTEMA
                     LEFT JOIN GSEGMENTO(NOLOCK) ON GMODULO.IDSEGMENTO = GSEGMENTO.IDSEGMENTO
                     WHERE (	ACTIVE = 1	AND
                          (	GMODULO.PERMISSOES IS NULL	OR GMODULO.PERMISSOES = 'S') AND
                          ( EXISTS ({(DBS.IsSqlServer ? columnCompany : columnCompanyOracle)})) AND                           
                             GMENU.MENUTYPE in ({(int)SOLRITRAMenuServerTypeEnum.WIN},{(int)SOLRITRAMenuServerTypeEnum.WEB}))
                     ORDER BY GMODULO.IDSEGMENTO,GMODULO.CODSISTEMA,GMODULO.MODULECAPTION";

            // Values must follow the placeholder order: user, then the company only when it is
            // above zero, then the tags. For example, company 0 with tags "10" and "20" binds
            // [user, "10", "20"], with no :2.
            List<object> values = new List<object> { user };

            if (hasCodColigada)
                values.Add(codColigada);

            if (hasTagsMenu)
            {
                values.AddRange(tagsMenu.ToList());
            }

            return DBS.QuerySelect("GPERMIS", codeSQL, values.ToArray());
        }

        /// <summary>
        /// Select retorna dataTable com menus para usuario
        /// </summary>
        /// <param name="codColigada"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public DataTable GetUserPermiss(int codColigada, string user)
        {
            return GetUserPermiss(codColigada, user, null);
        }

        /// <summary>
        /// A single static cache shared by every instance and every method in both partial files,
        /// created with a one-day span.
        /// </summary>
        private static IRMSCacheService IPCache = CacheService.CreateTimedCache(typeof(SOLRITRAMenuServer), "IPCache", TimeSpan.FromDays(1));

        /// <summary>
        /// Stores item only when the key is absent and then returns whatever the cache holds, so an
        /// existing entry wins over item. With a null item, callers use it as a lookup.
        /// </summary>
        public static T createCache<T>(string cacheKey, T item)
        {
            if (!IPCache.Contains<T>(cacheKey))
            {
                IPCache.Put(cacheKey, item);
            }

            return IPCache.Get<T>(cacheKey);
        }

        public List<SOLRITRAMenuItemHtml> GetMenuHtml(bool returnWithPolicies)
        {
            InitServer();

            using (DataSet ds = new DataSet())
            {
                string sql = @"SELECT ID, PARENTID, CODSISTEMA, CAPTION, PATH, SECURITYID, EXECUTIONID, ISPOLICY
                         FROM GMENUHTML (NOLOCK)";

                DBS.QueryFill(ds, "GMENUHTML", sql);

                var menus = ds.Tables[0].Select().AsEnumerable();
                List<SOLRITRAMenuItemHtml> result = new List<SOLRITRAMenuItemHtml>();

                // Roots are rows whose ParentId is "0" and are taken without the ISPOLICY filter;
                // each root's subtree is built by GetChildrenHtmlItem.
                result = menus
                    .Where(c => c.Field<string>("ParentId") == "0")
                    .Select(c => new SOLRITRAMenuItemHtml
                    {
                        Id = c.Field<string>("Id"),
                        ParentId = c.Field<string>("ParentId"),
                        CodSistema = c.Field<string>("CodSistema"),
                        Caption = c.Field<string>("Caption"),
                        Path = c.Field<string>("Path"),
                        SecurityId = c.Field<string>("SecurityId"),
                        ExecutionId = c.Field<string>("ExecutionId"),
                        Childrens = GetChildrenHtmlItem(menus, c.Field<string>("Id"), returnWithPolicies)
                    })
                    .ToList();


                return result;
            }
        }

        /// <summary>
        /// Returns rows whose ParentId equals parentId; when returnWithPolicies is false, it keeps
        /// only rows whose ISPOLICY converts to NoPolicy, with 0 used if the conversion fails. A
        /// policy row left out here also hides all of its descendants. Each call scans every row,
        /// so the work grows with rows times nodes.
        /// </summary>
        private List<SOLRITRAMenuItemHtml> GetChildrenHtmlItem(IEnumerable<DataRow> menus, string parentId, bool returnWithPolicies)
        {

            return menus
                    .Where(c => (returnWithPolicies) ? c.Field<string>("ParentId") == parentId : c.Field<string>("ParentId") == parentId && SOLRITRAConvert.ToInt32(c.Field<string>("ISPOLICY"), 0) == (int)SOLRITRAMenuHtmItemIsPolicyEnum.NoPolicy)
                    .Select(c => new SOLRITRAMenuItemHtml
                    {
                        Id = c.Field<string>("Id"),
                        ParentId = c.Field<string>("ParentId"),
                        CodSistema = c.Field<string>("CodSistema"),
                        Caption = c.Field<string>("Caption"),
                        Path = c.Field<string>("Path"),
                        SecurityId = c.Field<string>("SecurityId"),
                        ExecutionId = c.Field<string>("ExecutionId"),
                        Childrens = GetChildrenHtmlItem(menus, c.Field<string>("Id"), returnWithPolicies),
                    })
                    .ToList();
        }

        #region[Methods DTC]
        /// <summary>
        /// Método que retorna os menus customizados do GMENUCUSTOM.
        /// </summary>
        public List<SOLRITRAMenu> GetMenuWeb(SOLRITRAContext context)
        {
            // Loads WEB menus without the profile merge, then reorders and customizes them from
            // GMENUCUSTOM.
            var listMenu = GetMenusCadastrados(context, SOLRITRAMenuServerTypeEnum.WEB, false);
            using (DataTable dtCustomMenus = DBS.QuerySelect("GMENUCUSTOM", "SELECT * FROM GMENUCUSTOM"))
            {
                var customMenus = dtCustomMenus.AsEnumerable();

                var orderedList = AddMenuInOrder(listMenu, customMenus);

                foreach (var menuItem in orderedList)
                {
                    // Visibility comes from the custom rows matched by class and name, with the
                    // menu's current visibility passed as the fallback.
                    menuItem.Visible = SOLRITRAMenuBaseController.GetItemVisibility(menuItem.ClassName, menuItem.Name, customMenus, menuItem.Visible);
                    SOLRITRAMenuBaseController.RegisterCustomMenus(menuItem, customMenus);
                }

                return orderedList;
            }
        }

        /// <summary>
        /// Método com a lógica de reordenação dos items de menu.
        /// </summary>
        private static List<SOLRITRAMenu> AddMenuInOrder(List<SOLRITRAMenu> menus, EnumerableRowCollection<DataRow> custom)
        {
            // Works on a copy, so removing and inserting entries does not disturb the loop over
            // menus.
            Dictionary<SOLRITRAMenu, short> newItens = new Dictionary<SOLRITRAMenu, short>();
            SOLRITRAMenu[] arr = new SOLRITRAMenu[menus.Count];
            menus.CopyTo(arr);
            var arrList = arr.ToList();

            foreach (var menu in menus)
            {
                var customMenu = custom
                    .Where(r => r.Field<string>("IDCONTROLLER") == menu.ClassName && string.IsNullOrWhiteSpace(r.Field<string>("PARENTID")))
                    .FirstOrDefault();

                if (customMenu != null)
                {
                    // Only a custom row whose MENUTYPE converts to false moves the menu: the
                    // caption is replaced and the menu is taken out, to be reinserted below.
                    if (!SOLRITRAConvert.ToBoolean(customMenu["MENUTYPE"]))
                    {
                        menu.ModuleCaption = customMenu["CAPTION"].ToString();
                        newItens.Add(menu, SOLRITRAConvert.ToInt16(customMenu["POSITION"]));
                        arrList.Remove(menu);
                    }
                }
            }

            foreach (var item in newItens)
            {
                // POSITION is 1-based. For menus A, B, C, D with C at position 1, removal leaves
                // A, B, D and inserting at index 0 gives C, A, B, D. Insertions follow the
                // dictionary's order, so a later insertion can shift an earlier one.
                arrList.Insert(SOLRITRAConvert.ToInt16(item.Value, 1) - 1, item.Key);
            }
            return arrList;
        }

        public DataTable GetCustomMenus()
        {
            InitServer();
            // Returns every GMENUCUSTOM row unfiltered.
            return DBS.QuerySelect("GMENUCUSTOM", "SELECT * FROM GMENUCUSTOM");
        }

        /// <summary>
        /// Obtém o menu via HTTP por nome da class e seu assemblys
        /// </summary>
        /// <param name="context">Contexto</param>
        /// <returns>SOLRITRAMenu</returns>
        public SOLRITRAMenu GetMenuWeb(string controllerName, SOLRITRAContext context)
        {
            InitServer();
            // Loads one controller's menu without the customization merge, then applies every
            // GMENUCUSTOM row to it.
            var menu = GetMenu(controllerName, context, string.Empty, string.Empty, string.Empty, false);
            using (DataTable dtCustomMenus = DBS.QuerySelect("GMENUCUSTOM", "SELECT * FROM GMENUCUSTOM"))
            {
                SOLRITRAMenuBaseController.RegisterCustomMenus(menu, dtCustomMenus.AsEnumerable());
            }
            return menu;
        }
        #endregion
    }
}
