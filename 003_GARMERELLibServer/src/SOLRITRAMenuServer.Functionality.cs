/*
 * Builds and searches trees of SystemFunctionality nodes that mirror the ribbon menus registered
 * in GMENU, going down from module to page, group and item, with policy nodes below items.
 * GetAllFunctionalities and GetFunctionalitiesByModule read GMENU rows and load each module's menu
 * through GetFunctionalityBasedMenu. They then walk its pages with AddPages, AddGroups and
 * AddItems, which hand an item's policies to AddPolicyChilds, BuildNodeHierarchy and
 * BuildHierarchy. Results live in the static IPCache under one key per method. Node ids come from
 * GetId and NewId, so the same menu data yields the same ids on every build. FindFunctionalityById
 * and GetNameFunctionality read these trees back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARMEREL.Lib.Cache;

namespace GARMEREL.Lib.Server
{
    public partial class SOLRITRAMenuServer
    {
        /// <summary>
        /// Cache key of the list that GetFunctionalitiesByModule grows module by module;
        /// FindFunctionalityById searches only this list.
        /// </summary>
        private const string keyFunctionality = "FUNCTIONALITY";
        /// <summary>
        /// Cache key of the complete list built once by GetAllFunctionalities.
        /// </summary>
        private const string keyAllFunctionalities = "ALLFUNCTIONALITIES";

        /// <summary>
        /// Node type given to every module root built by GetAllFunctionalities.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        public const string MENU = "menu";

        /// <summary>
        /// Text returned by CheckMenuType for the WEB menu type.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        private const string WEB = "Web";

        /// <summary>
        /// Text returned by CheckMenuType for any menu type other than WIN or WEB.
        /// </summary>
        [System.ComponentModel.Localizable(false)]
        private const string PROFILER = "Profile";

        [System.ComponentModel.Localizable(false)]
        private const string ID = "Id";

        /// <summary>
        /// Returns the first node whose Id equals id, scanning the cached roots in order and each
        /// tree depth-first. Returns null while nothing is cached under keyFunctionality, so a node
        /// is found only after GetFunctionalitiesByModule has loaded its module.
        /// </summary>
        public SystemFunctionality FindFunctionalityById(string id)
        {
            if (IPCache.Contains<List<SystemFunctionality>>(keyFunctionality))
            {

                List<SystemFunctionality> list = IPCache.Get<List<SystemFunctionality>>(keyFunctionality);

                foreach (SystemFunctionality funcionalidade in list)
                {
                    SystemFunctionality permissao = FindFunctionality(funcionalidade, id);

                    if (permissao != null)
                    {
                        return permissao;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Later calls return the cached list. The first call queries every WIN and WEB row of
        /// GMENU, ordered by system and caption, and builds one root per row. A row whose menu
        /// fails to load is logged and skipped, so the list can hold fewer roots than there are
        /// rows.
        /// </summary>
        public List<SystemFunctionality> GetAllFunctionalities()
        {
            InitServer();

            List<SystemFunctionality> list;

            if (IPCache.Contains<List<SystemFunctionality>>(keyAllFunctionalities))
            {
                list = IPCache.Get<List<SystemFunctionality>>(keyAllFunctionalities);
                return list;
            }
            else
            {
                list = new List<SystemFunctionality>();

                string codeSQL = $@"SELECT 
                          GMODULO.MODULECAPTION,
                          GMODULO.CODSISTEMA,
                          GMENU.CLASSNAMERIBBON,
                          GMENU.ASSEMBLYNAME,
                          GMENU.CLASSNAME,
                          GMENU.MENUTYPE,
                          GMENU.TAGMENU
                      FROM GMENU(NOLOCK)
                      LEFT JOIN GMODULO (NOLOCK) ON GMODULO.CODSISTEMA = GMENU.CODSISTEMA AND GMODULO.CLASSNAME = GMENU.CLASSNAMERIBBON
                      WHERE GMENU.MENUTYPE IN ({(int)SOLRITRAMenuServerTypeEnum.WIN},{(int)SOLRITRAMenuServerTypeEnum.WEB}) 
                      ORDER BY GMODULO.CODSISTEMA, GMODULO.MODULECAPTION
                      ";

                var dt = DBS.QuerySelect("GMENU", codeSQL);

                List<SystemFunctionality> listFuncionality = new List<SystemFunctionality>();

                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        SOLRITRAMenu menu = null;

                        string codeController;

                        codeController = $@"{dr["CLASSNAME"]},{dr["ASSEMBLYNAME"]}";
                        string codSistema = dr["CODSISTEMA"].ToString().Trim();

                        // createCache with a null item acts as a lookup here: a null result means
                        // no menu is cached under "ClassName,AssemblyName", so the menu is loaded
                        // below.
                        menu = createCache(codeController, menu);

                        if (menu == null)
                        {
                            try
                            {
                                menu = GetFunctionalityBasedMenu(new SOLRITRAContext(), true, true, SOLRITRAConvert.ToString(dr["TAGMENU"])?.Trim());

                                // A row with MENUTYPE 0 and a system other than "G" also gets the
                                // library menu pages appended. A MENUTYPE that does not convert
                                // yields -1 and skips this step.
                                if (SOLRITRAConvert.ToInt32(dr["MENUTYPE"], -1) == 0)
                                {
                                    if (codSistema != "G")
                                    {
                                        MergeMenuLib(ref menu);
                                    }

                                }
                            }
                            catch
                            {
                                // The bare catch turns any load failure into a debug log entry and
                                // moves on to the next row, so one broken module does not stop the
                                // list.
                                Monitoring.Tracklog.SOLRITRATracklog.Debug(Monitoring.Tracklog.LogOption.Cloud, TargetLog.RmLib.Lib.Host, string.Format(
                                    Properties.Resources.SLibErroAoCarregarMenu,
                                    dr["MODULECAPTION"].ToString(),
                                    dr["TAGMENU"].ToString(),
                                    codeController));
                                continue;
                            }
                        }

                        // The root id hashes the menu's tag, module code and class name; a null id
                        // is stored as "".
                        string id = GetId(menu, menu.ModuleCode, menu.ClassName) ?? "";

                        // TagMenu is passed through an integer, so a tag of "0050" is stored as
                        // "50". Custom keeps the controller string, which is enough to load the
                        // module again.
                        SystemFunctionality functionality = new SystemFunctionality(codSistema, id, menu.ModuleCaption, MENU,
                            SOLRITRAConvert.ToString(SOLRITRAConvert.ToInt32(dr["TAGMENU"])))
                        {
                            Expanded = true,
                            Custom = codeController
                        };

                        listFuncionality.Add(functionality);
                        // The root is added to the list before AddPages fills it in; the list
                        // holds the same object, so it ends up complete.
                        AddPages(menu.Pages.OfType<SOLRITRAMenuRibbonPage>(), functionality.Itens, codSistema, menu.ModuleCode,
                            menu.ClassName);
                    }
                }

                // The cached list and the returned list are separate List objects that hold the
                // same nodes.
                list.AddRange(listFuncionality);
                IPCache.Put(keyAllFunctionalities, list);

                return listFuncionality;
            }
        }

        /// <summary>
        /// Depth-first pre-order search: the node itself is tested before its Itens, and the first
        /// match wins. A null node or an empty id returns null at once.
        /// </summary>
        private SystemFunctionality FindFunctionality(SystemFunctionality permissao, string id)
        {
            if (permissao == null || string.IsNullOrEmpty(id)) return null;
            if (permissao.Id == id) return permissao;

            foreach (SystemFunctionality subPermissao in permissao.Itens)
            {
                SystemFunctionality permissaoEncontrada = FindFunctionality(subPermissao, id);
                if (permissaoEncontrada != null)
                {
                    return permissaoEncontrada;
                }
            }

            return null;
        }

        /// <summary>
        /// Answers from keyFunctionality when any cached node has a TagMenu equal to tagMenu.
        /// Otherwise it queries WIN-type GMENU rows with that tag, builds them and appends them to
        /// the cached list. The match is exact string equality against the integer-normalised tag,
        /// so "50" finds a cached entry while "050" queries again.
        /// </summary>
        public List<SystemFunctionality> GetFunctionalitiesByModule(string tagMenu)
        {
            InitServer();

            List<SystemFunctionality> list;
            if (IPCache.Contains<List<SystemFunctionality>>(keyFunctionality))
            {
                list = IPCache.Get<List<SystemFunctionality>>(keyFunctionality);

                var result = list.Where(f => f.TagMenu == tagMenu).ToList();

                if (result.Count > 0)
                {
                    return result;
                }
            }
            else
            {
                list = new List<SystemFunctionality>();
            }

            string codeSQL = $@"SELECT 
                          GMODULO.MODULECAPTION,
                          GMODULO.CODSISTEMA,
                          GMENU.CLASSNAMERIBBON,
                          GMENU.ASSEMBLYNAME,
                          GMENU.CLASSNAME,
                          GMENU.MENUTYPE,
                          GMENU.TAGMENU
                      FROM GMENU(NOLOCK)
                      LEFT JOIN GMODULO (NOLOCK) ON GMODULO.CODSISTEMA = GMENU.CODSISTEMA AND GMODULO.CLASSNAME = GMENU.CLASSNAMERIBBON
                      WHERE GMENU.MENUTYPE IN ({(int)SOLRITRAMenuServerTypeEnum.WIN}) AND GMENU.TAGMENU = :TAGMENU
                      ORDER BY GMODULO.CODSISTEMA, GMODULO.MODULECAPTION
                      ";

            // tagMenu is bound to :TAGMENU rather than being written into the SQL text.
            var dt = DBS.QuerySelect("GMENU", codeSQL, tagMenu);

            List<SystemFunctionality> listFuncionality = new List<SystemFunctionality>();

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    SOLRITRAMenu menu = null;

                    string codeController;

                    codeController = $@"{dr["CLASSNAME"]},{dr["ASSEMBLYNAME"]}";
                    string codSistema = dr["CODSISTEMA"].ToString().Trim();

                    menu = createCache(codeController, menu);

                    if (menu == null)
                    {
                        try
                        {
                            menu = GetFunctionalityBasedMenu(new SOLRITRAContext(), true, true, SOLRITRAConvert.ToString(dr["TAGMENU"])?.Trim());

                            if (SOLRITRAConvert.ToInt32(dr["MENUTYPE"], -1) == 0)
                            {
                                if (codSistema != "G")
                                {
                                    MergeMenuLib(ref menu);
                                }
                            }
                        }
                        catch
                        {
                            Monitoring.Tracklog.SOLRITRATracklog.Debug(Monitoring.Tracklog.LogOption.Cloud, TargetLog.RmLib.Lib.Host, string.Format(
                                Properties.Resources.SLibErroAoCarregarMenu,
                                dr["MODULECAPTION"].ToString(),
                                dr["TAGMENU"].ToString(),
                                codeController));
                            continue;
                        }
                    }

                    string id = GetId(menu, menu.ModuleCode, menu.ClassName) ?? "";

                    // Roots built here get type "group", not the "menu" type of
                    // GetAllFunctionalities, and no Custom value.
                    SystemFunctionality functionality = new SystemFunctionality(codSistema, id, menu.ModuleCaption, "group",
                        SOLRITRAConvert.ToString(SOLRITRAConvert.ToInt32(dr["TAGMENU"])));
                    functionality.Expanded = true;

                    listFuncionality.Add(functionality);
                    AddPages(menu.Pages.OfType<SOLRITRAMenuRibbonPage>(), functionality.Itens, codSistema, menu.ModuleCode,
                        menu.ClassName);
                }
            }

            // The new roots are appended to the list taken from the cache and put back, so entries
            // from earlier modules stay under the same key.
            list.AddRange(listFuncionality);
            IPCache.Put(keyFunctionality, list);

            return listFuncionality;
        }

        /// <summary>
        /// Takes the module's first functionality, flattens its SubItens with FindSubItems, and
        /// returns the root's name together with the name of the first descendant whose Id equals
        /// permissionId. The second part is null when no descendant matches, and both are null when
        /// the module yields no functionality.
        /// </summary>
        public (string moduleName, string functionalName) GetNameFunctionality(string tagModule, string permissionId)
        {

            var list = GetFunctionalitiesByModule(tagModule);
            var permission = list.FirstOrDefault();
            if (permission == null)
                return (null, null);
            var subPermissions = FindSubItems(permission.SubItens);

            var subPermission = subPermissions?.FirstOrDefault(i => i.Id == permissionId);

            return (permission.Name, subPermission?.Name);
        }


        /// <summary>
        /// Lazy depth-first walk that yields an item's descendants before the item itself: for A
        /// with child B and grandchild C it yields C, B, A. An item whose SubItens is null or empty
        /// is yielded without descending.
        /// </summary>
        public IEnumerable<SystemFunctionality> FindSubItems(IEnumerable<SystemFunctionality> module)
        {
            foreach (var subItem in module)
            {
                if (subItem.SubItens?.Any() == true)
                {
                    foreach (var recursiveItem in FindSubItems(subItem.SubItens))
                        yield return recursiveItem;
                }

                yield return subItem;
            }
        }

        /// <summary>
        /// Adds one "page" node per ribbon page to parentList and fills that node with the page's
        /// groups. OfType keeps only elements of the expected menu type.
        /// </summary>
        private void AddPages(IEnumerable<SOLRITRAMenuRibbonPage> pages, List<SystemFunctionality> parentList, string codSistema, string moduleCode, string className)
        {
            foreach (SOLRITRAMenuRibbonPage page in pages)
            {
                string id = GetId(page, moduleCode, className);
                var newItem = new SystemFunctionality(codSistema, id, page.Text, "page", page.Tag);
                parentList.Add(newItem);

                AddGroups(page.Groups.OfType<SOLRITRAMenuRibbonPageGroup>(), newItem.Itens, codSistema, moduleCode, className);
            }
        }

        /// <summary>
        /// Adds one "group" node per page group and fills it with the group's items.
        /// </summary>
        private void AddGroups(IEnumerable<SOLRITRAMenuRibbonPageGroup> groups, List<SystemFunctionality> parentList, string codSistema, string moduleCode, string className)
        {
            foreach (SOLRITRAMenuRibbonPageGroup group in groups)
            {
                string id = GetId(group, moduleCode, className);
                var newItem = new SystemFunctionality(codSistema, id, group.Text, "group", group.Tag);
                parentList.Add(newItem);

                AddItems(group.Items.OfType<SOLRITRAMenuItem>(), newItem.Itens, codSistema, moduleCode, className);
            }
        }

        /// <summary>
        /// For each item, adds a node typed "police" when the item has no action name and "action"
        /// when it has one. It then attaches the item's policy tree and recurses into sub-items, so
        /// nesting of any depth is copied.
        /// </summary>
        private void AddItems(IEnumerable<SOLRITRAMenuItem> items, List<SystemFunctionality> parentList, string codSistema, string moduleCode, string className)
        {
            foreach (SOLRITRAMenuItem item in items)
            {
                string id = GetId(item, moduleCode, className);
                string type = string.IsNullOrEmpty(item.ActionName) ? "police" : "action";

                var newItem = new SystemFunctionality(codSistema, id, item.Text, type, item.Tag, item.ActionName)
                {
                    IsSelectable = IsItemSelectable(item)
                };

                parentList.Add(newItem);
                // Policy ids hash this base together with the policy's name and permission, so
                // they stay the same for the same item across builds.
                string baseId = item.Tag + moduleCode + className + item.Name;
                // Every node in parentList that shares the new node's Id gets its own policy tree,
                // including an earlier sibling whose hashed id happens to be equal.
                AddPolicyChilds(item.Policies, item.Tag, newItem.Name, parentList != null ? (from x in parentList where x.Id == newItem.Id select x).ToList() : null, baseId);

                AddItems(item.Items.OfType<SOLRITRAMenuItem>(), newItem.Itens, codSistema, moduleCode, className);
            }
        }

        /// <summary>
        /// Only a leaf with neither sub-items nor policies is selectable; a node with children acts
        /// as a container.
        /// </summary>
        private bool IsItemSelectable(SOLRITRAMenuItem menu)
        {
            return menu.Items.Count == 0 && menu.Policies.Count == 0;
        }

        /// <summary>
        /// Does nothing when the collection holds no SOLRITRAMenuPolicy. Otherwise it builds a
        /// fresh hierarchy for each child, so no policy node is shared between parents.
        /// </summary>
        internal void AddPolicyChilds(System.Collections.IEnumerable policyCollection, string tag, string description, List<SystemFunctionality> childs, string baseId)
        {
            var policies = policyCollection.OfType<SOLRITRAMenuPolicy>().ToList();
            if (policies.Count == 0)
                return;

            foreach (var child in childs)
            {
                SystemFunctionality newAccess = BuildNodeHierarchy(policies, tag, description, baseId);

                child.Itens.Add(newAccess);
            }
        }

        /// <summary>
        /// Encodes the policies as a map from (tag, caption) to parent tag, seeded with the item
        /// itself as (tagMenu, description) with no parent. Folders without a tag are left out. A
        /// policy with no tag is keyed as "0", and one with no parent points at tagMenu. Writing
        /// the same (tag, caption) pair twice keeps the last parent.
        /// </summary>
        internal SystemFunctionality BuildNodeHierarchy(IEnumerable<SOLRITRAMenuPolicy> policies, string tagMenu, string description, string baseId)
        {
            var dict = new Dictionary<Tuple<string, string>, string> { { Tuple.Create(tagMenu, description), null } };

            foreach (var policy in policies)
            {
                if (policy.PolicyType != SOLRITRAMenuPolicyType.Folder || policy.Tag != null)
                {
                    string currentId = policy.Tag != null ? policy.Tag.ToString() : "0";
                    string parentId = policy.Parent != null ? SOLRITRAConvert.ToString(policy.Parent.Tag, tagMenu) : tagMenu;

                    dict[Tuple.Create(currentId, policy.Caption)] = parentId;
                }
            }

            return BuildHierarchy(dict, tagMenu, baseId);
        }

        /// <summary>
        /// Recursively builds a node for the first map entry whose tag equals parentId; its
        /// children are the entries with a different tag whose parent is parentId. Example: item
        /// "Sales" with tag "500", policy 501 under the item and policy 502 under 501 gives Sales →
        /// 501 → 502. tagMenuParent carries "500" down, so every descendant has TagMenu "500". When
        /// no entry has tag parentId, an empty "police" node is returned.
        /// </summary>
        internal SystemFunctionality BuildHierarchy(Dictionary<Tuple<string, string>, string> dict, string parentId, string baseId, string tagMenuParent = null)
        {
            var root = new SystemFunctionality { Type = "police" };
            int permissionId;
            try
            {

                var rootEntry = dict.FirstOrDefault(entry => entry.Key.Item1 == parentId);
                if (rootEntry.Key != null)
                {
                    root.Name = rootEntry.Key.Item2;
                    root.TagMenu = rootEntry.Key.Item1;
                    Int32.TryParse(rootEntry.Key.Item1, out permissionId);
                    // A plain integer tag such as "500" round-trips through parsing, so
                    // PermissionId becomes 0. Only a tag that parses but prints differently, such
                    // as "007", keeps its number, here 7. A non-numeric tag leaves 0.
                    root.PermissionId = permissionId.ToString() == root.TagMenu ? 0 : permissionId;
                    root.IsSelectable = true;
                    // The id hashes baseId, the node name and this PermissionId, so a node keeps
                    // its id across builds as long as those values stay the same.
                    root.Id = NewId(baseId + root.Name + root.PermissionId.ToString());

                    var children = dict.Where(entry => entry.Key.Item1 != rootEntry.Key.Item1 && entry.Value == parentId)
                        .ToList();

                    foreach (var child in children?.Select(x => x.Key) ?? Array.Empty<Tuple<string, string>>())
                    {
                        // The values set below overwrite those the recursive call gave its own
                        // root: the child ends with its parsed tag as PermissionId and the top tag
                        // as TagMenu.
                        var childNode = BuildHierarchy(dict, child.Item1, baseId, tagMenuParent ?? parentId);
                        childNode.Name = child.Item2;
                        Int32.TryParse(child.Item1, out permissionId);
                        childNode.PermissionId = permissionId;
                        childNode.TagMenu = tagMenuParent ?? parentId ?? "";
                        childNode.IsSelectable = true;
                        root.Itens.Add(childNode);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged, and the partly filled node is returned instead of the
                // exception propagating.
                Monitoring.Tracklog.SOLRITRATracklog.Error(Monitoring.Tracklog.LogOption.Cloud, TargetLog.RmLib.Lib.Host, ex.Message, ex);
            }
            return root;
        }
    }
}
