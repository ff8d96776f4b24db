using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace GARMEREL.Lib
{
    public class SOLRITRAMenuBaseController : Component
    {
        private IContainer components = null;

        /// <summary>
        /// Guarda o menu a ser mostrado na tela principal do produto
        /// </summary>
        protected SOLRITRAMenu Menu;


        protected SOLRITRAContext Context
        {
            get;
            private set;
        }

        /// <summary>
        /// Carrega o menu do produto e coloca no atributo Menu
        /// </summary>
        /// <param name="context"></param>
        /// 
        /// <returns>SOLRITRAMenu </returns>
        public static SOLRITRAMenu GetMenu(string controllerName, SOLRITRAContext context, string moduleCode, string moduleCaption, string classNameRibbon, bool mergeCustomModule)
        {
            SOLRITRAMenu menu = null;

            // Busca o controlador na persistencia local
            Type type = Type.GetType(controllerName);

            if (type != null)
            {
                SOLRITRAMenuBaseController baseController = Activator.CreateInstance(type) as SOLRITRAMenuBaseController;
                if (baseController != null)
                {
                    if (!string.IsNullOrEmpty(moduleCode))
                        baseController.ModuleCode = moduleCode;
                    baseController.Initialize(context);
                    baseController.SetParameters(moduleCode, moduleCaption, classNameRibbon);

                    if (mergeCustomModule)
                        baseController.MergeMenuCustomizacao();

                    baseController.MergeMenuMetadados();

                    menu = baseController.GetMenu();
                }
            }

            // Busca o controlador no sistema legado
            if (menu == null)
            {
                using (IRMSMenuServer server = SOLRITRABroker.CreateServer<IRMSMenuServer>("SOLRITRAMenuServer"))
                {
                    menu = server.GetMenu(controllerName, context, moduleCode, moduleCaption, classNameRibbon, mergeCustomModule);
                }
            }

            return menu;
        }

        public static SOLRITRAMenu GetMenu(string controllerName, SOLRITRAContext context) => GetMenu(controllerName, context, string.Empty, string.Empty, string.Empty, false);

        public static SOLRITRAMenu GetMenuWeb(string controllerName, SOLRITRAContext context)
        {
            var menu = GetMenu(controllerName, context, string.Empty, string.Empty, string.Empty, false);

            using (IRMSMenuServer server = SOLRITRABroker.CreateServer<IRMSMenuServer>("SOLRITRAMenuServer"))
            {
                using (DataTable custom = server.GetCustomMenus())
                {
                    RegisterCustomMenus(menu, custom.AsEnumerable());
                }
            }

            return menu;
        }

        public static void RegisterCustomMenus(SOLRITRAMenu menu, EnumerableRowCollection<DataRow> custom)
        {
            AddPageInMenu(menu.ClassName, custom, menu);

            foreach (SOLRITRAMenuRibbonPage page in menu.Pages)
            {
                page.Visible = GetItemVisibility(menu.ClassName, page.Name, custom, page.Visible);

                // Insere os grupos no menu
                AddGroupInPage(menu.ClassName, custom, page);

                foreach (SOLRITRAMenuRibbonPageGroup group in page.Groups)
                {
                    group.Visible = GetItemVisibility(menu.ClassName, group.Name, custom, group.Visible);

                    // insere o itens dos menu dentro do menu
                    AddItemInGroup(menu.ClassName, custom, group);

                    foreach (SOLRITRAMenuItem item in group.Items)
                    {
                        item.Visible = GetItemVisibility(menu.ClassName, item.Name, custom, item.Visible);
                        AddItemInItem(menu.ClassName, custom, item);

                        // Faz a ordenação dos itens do 3 nivel
                        if (item.Items.Count > 0)
                        {
                            foreach (SOLRITRAMenuItem subitem in item.Items)
                            {
                                subitem.Visible = GetItemVisibility(menu.ClassName, subitem.Name, custom, subitem.Visible);
                                AddItemInItem(menu.ClassName, custom, subitem);
                            }
                        }
                    }
                }
            }
        }

        public static bool GetItemVisibility(string idController, string idItem, EnumerableRowCollection<DataRow> custom, bool defaultValue)
        {
            var menu = custom.FirstOrDefault(r => r.Field<string>("IDCONTROLLER") == idController && r.Field<string>("ID") == idItem);
            if (menu != null)
            {
                return custom.Where(r => r.Field<string>("IDCONTROLLER") == idController && r.Field<string>("ID") == idItem).Select(s => SOLRITRAConvert.ToBoolean(s["VISIBLE"])).FirstOrDefault();
            }
            else
                return defaultValue;
        }

        private static void AddPageInMenu(string idController, EnumerableRowCollection<DataRow> custom, SOLRITRAMenu menu)
        {
            Dictionary<SOLRITRAMenuRibbonPage, short> itensMenu = new Dictionary<SOLRITRAMenuRibbonPage, short>();

            // Faz a ordenação de acordo com a coluna órdem
            var query = custom.Where(r => r.Field<string>("IDCONTROLLER") == idController && r.Field<string>("PARENTID") == menu.Name);
            if (query == null) return;

            foreach (DataRow row in query)
            {
                short positionOrder = SOLRITRAConvert.ToInt16((SOLRITRAConvert.ToInt16(row["POSITION"], 1) - 1));

                // Caso o item não existir no XML, ira montar um novo menu
                if (SOLRITRAConvert.ToBoolean(row["MENUTYPE"]))
                {
                    SOLRITRAMenuRibbonPage page = new SOLRITRAMenuRibbonPage();
                    SetAtributes(row, page);

                    itensMenu.Add(page, positionOrder);
                }
                else
                {
                    SetAtributes(row, menu.Pages.OfType<SOLRITRAMenuRibbonPage>().First(p => p.Name == row["ID"].ToString()));
                    itensMenu.Add(menu.Pages.OfType<SOLRITRAMenuRibbonPage>().First(p => p.Name == row["ID"].ToString()), positionOrder);
                    menu.Pages.Remove(menu.Pages.OfType<SOLRITRAMenuRibbonPage>().First(p => p.Name == row["ID"].ToString()));
                }
            }

            // Ordena os itens

            foreach (var item in itensMenu.OrderBy(p => p.Value))
            {
                // Caso a malha de menu for definida para um menu customizado e nessa customizacao for visualizada apenas um item do menu, esse item pode possuir
                // uma posição no dicionario diferente de zero, ira se comportar nesse caso como se possuisse 2 itens, assim quebrando a aplicação
                if (menu.Pages.Count < item.Value)
                {
                    menu.Pages.Insert(menu.Pages.Count, item.Key);
                }
                else
                {
                    menu.Pages.Insert(Math.Max(0, (int)item.Value), item.Key);
                }
            }
        }

        private static void AddGroupInPage(string idController, EnumerableRowCollection<DataRow> custom, SOLRITRAMenuRibbonPage page)
        {
            Dictionary<SOLRITRAMenuRibbonPageGroup, short> itensMenu = new Dictionary<SOLRITRAMenuRibbonPageGroup, short>();

            // Faz a ordenação de acordo com a coluna órdem
            var query = custom.Where(r => r.Field<string>("IDCONTROLLER") == idController && r.Field<string>("PARENTID") == page.Name);
            if (query == null) return;

            foreach (DataRow row in query)
            {
                short positionOrder = SOLRITRAConvert.ToInt16((SOLRITRAConvert.ToInt16(row["POSITION"], 1) - 1));

                // Caso o item não existir no XML, ira montar um novo menu
                if (SOLRITRAConvert.ToBoolean(row["MENUTYPE"]))
                {
                    SOLRITRAMenuRibbonPageGroup group = new SOLRITRAMenuRibbonPageGroup();
                    SetAtributes(row, group);

                    itensMenu.Add(group, positionOrder);
                }
                else
                {
                    SetAtributes(row, page.Groups.OfType<SOLRITRAMenuRibbonPageGroup>().First(p => p.Name == row["ID"].ToString()));
                    itensMenu.Add(page.Groups.OfType<SOLRITRAMenuRibbonPageGroup>().First(p => p.Name == row["ID"].ToString()), positionOrder);
                    page.Groups.Remove(page.Groups.OfType<SOLRITRAMenuRibbonPageGroup>().First(p => p.Name == row["ID"].ToString()));
                }
            }

            // Ordena os itens

            foreach (var item in itensMenu.OrderBy(p => p.Value))
            {
                // Caso a malha de menu for definida para um menu customizado e nessa customizacao for visualizada apenas um item do menu, esse item pode possuir
                // uma posição no dicionario diferente de zero, ira se comportar nesse caso como se possuisse 2 itens, assim quebrando a aplicação
                if (page.Groups.Count < item.Value)
                {
                    page.Groups.Insert(page.Groups.Count, item.Key);
                }
                else
                {
                    page.Groups.Insert(Math.Max(0, (int)item.Value), item.Key);
                }
            }
        }

        private static void AddItemInGroup(string idController, EnumerableRowCollection<DataRow> custom, SOLRITRAMenuRibbonPageGroup group)
        {
            Dictionary<SOLRITRAMenuItem, short> itensMenu = new Dictionary<SOLRITRAMenuItem, short>();

            // Faz a ordenação de acordo com a coluna órdem
            var query = custom.Where(r => r.Field<string>("IDCONTROLLER") == idController && r.Field<string>("PARENTID") == group.Name);
            if (query == null) return;

            foreach (DataRow row in query)
            {
                short positionOrder = SOLRITRAConvert.ToInt16((SOLRITRAConvert.ToInt16(row["POSITION"], 1) - 1));

                // Caso o item não existir no XML, ira montar um novo menu
                if (SOLRITRAConvert.ToBoolean(row["MENUTYPE"]))
                {
                    SOLRITRAMenuItem item = new SOLRITRAMenuItem();
                    SetAtributes(row, item);

                    itensMenu.Add(item, positionOrder);
                }
                else
                {
                    SetAtributes(row, group.Items.OfType<SOLRITRAMenuItem>().First(p => p.Name == row["ID"].ToString()));
                    itensMenu.Add(group.Items.OfType<SOLRITRAMenuItem>().First(p => p.Name == row["ID"].ToString()), positionOrder);
                    group.Items.Remove(group.Items.OfType<SOLRITRAMenuItem>().First(p => p.Name == row["ID"].ToString()));
                }
            }

            // Ordena os itens

            foreach (var item in itensMenu.OrderBy(p => p.Value))
            {
                // Caso a malha de menu for definida para um menu customizado e nessa customizacao for visualizada apenas um item do menu, esse item pode possuir
                // uma posição no dicionario diferente de zero, ira se comportar nesse caso como se possuisse 2 itens, assim quebrando a aplicação
                if (group.Items.Count < item.Value)
                {
                    group.Items.Insert(group.Items.Count, item.Key);
                }
                else
                {
                    group.Items.Insert(Math.Max(0, (int)item.Value), item.Key);
                }
            }
        }

        private static void AddItemInItem(string idController, EnumerableRowCollection<DataRow> custom, SOLRITRAMenuItem item)
        {
            Dictionary<SOLRITRAMenuItem, short> itensMenu = new Dictionary<SOLRITRAMenuItem, short>();

            // Faz a ordenação de acordo com a coluna órdem
            var query = custom.Where(r => r.Field<string>("IDCONTROLLER") == idController && r.Field<string>("PARENTID") == item.Name);
            if (query == null) return;

            foreach (DataRow row in query)
            {
                short positionOrder = SOLRITRAConvert.ToInt16((SOLRITRAConvert.ToInt16(row["POSITION"], 1) - 1));

                // Caso o item não existir no XML, ira montar um novo menu
                if (SOLRITRAConvert.ToBoolean(row["MENUTYPE"]))
                {
                    SOLRITRAMenuItem itemMenu = new SOLRITRAMenuItem();
                    SetAtributes(row, itemMenu);

                    itensMenu.Add(itemMenu, positionOrder);

                }
                else
                {
                    try
                    {
                        SetAtributes(row, item.Items.OfType<SOLRITRAMenuItem>().First(p => p.Name == row["ID"].ToString()));
                        itensMenu.Add(item.Items.OfType<SOLRITRAMenuItem>().First(p => p.Name == row["ID"].ToString()), positionOrder);
                        item.Items.Remove(item.Items.OfType<SOLRITRAMenuItem>().First(p => p.Name == row["ID"].ToString()));
                    }
                    catch
                    {
                        Trace.WriteLine(string.Format("MENU PORTAIS | Exception: Não foi possível montar o menu: '{0}' no parente: '{1}'. Por favor, remova o menu ou procure o produto responsável pelo controlador: '{2}'", row["ID"], item.Name, idController));
                    }
                }
            }

            // Ordena os itens
            foreach (var itemMenu in itensMenu.OrderBy(p => p.Value))
            {
                // Caso a malha de menu for definida para um menu customizado e nessa customizacao for visualizada apenas um item do menu, esse item pode possuir
                // uma posição no dicionario diferente de zero, ira se comportar nesse caso como se possuisse 2 itens, assim quebrando a aplicação
                if (item.Items.Count < itemMenu.Value)
                {
                    item.Items.Insert(item.Items.Count, itemMenu.Key);
                }
                else
                {
                    item.Items.Insert(Math.Max(0, (int)itemMenu.Value), itemMenu.Key);
                }
            }
        }

        private static void SetAtributes(DataRow row, SOLRITRAMenuBase menuItem)
        {
            menuItem.Name = row["ID"].ToString();
            menuItem.Text = row["CAPTION"].ToString();
            menuItem.Description = row["DESCRIPTION"].ToString();
            menuItem.ImageUrl = row["IMAGEURL"].ToString();
            menuItem.Tag = row["TAG"].ToString();

            menuItem.Visible = SOLRITRAConvert.ToBoolean(row["VISIBLE"], true);
            menuItem.LoadOnInit = SOLRITRAConvert.ToBoolean(row["LOADONINIT"], false);
            menuItem.EditSiblingItem = SOLRITRAConvert.ToBoolean(row["EDITSIBLINGITEM"], false);

            if (menuItem is SOLRITRAMenuItem)
            {
                ((SOLRITRAMenuItem)menuItem).ActionName = row["ACTIONID"].ToString();

                if (row.Table.Columns.Contains("NAVIGATEURL"))
                    ((SOLRITRAMenuItem)menuItem).NavigateURL = row["NAVIGATEURL"].ToString();
            }
        }

        protected string _moduleCode;

        public string ModuleCode
        {
            get { return _moduleCode; }
            set { _moduleCode = value; }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Construtor da classe.
        /// </summary>
        public SOLRITRAMenuBaseController()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Inicializa a classe.
        /// </summary>
        /// <param name="context"></param>
        public void Initialize(SOLRITRAContext context)
        {
            this.Context = context;
            OnInitialize();
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            this.Menu = new GARMEREL.Lib.SOLRITRAMenu();
            // 
            // Menu
            // 
            this.Menu.Name = "Name";

        }
        #endregion

        #region Events

        /// <summary>
        /// Chamado durante a inicialização; pode ser sobrescrito pelas classes derivadas
        /// </summary>
        protected virtual void OnInitialize()
        {

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Responsavel por retorna o menu
        /// </summary>
        /// <returns>SOLRITRAMenu</returns>
        public SOLRITRAMenu GetMenu()
        {
            return this.Menu;
        }

        public void MergeMenuCustomizacao()
        {
            Type type = Type.GetType("RM.Lib.Client.Custom.CustomMenuController, RM.Lib.Client.Custom");
            if (type != null)
            {
                SOLRITRAMenuBaseController controller = (SOLRITRAMenuBaseController)Activator.CreateInstance(type, new object[] { this._moduleCode });
                controller.Initialize(Context);
                this.Menu.Pages.Add(controller.GetMenu().Pages[0]);
            }
        }

        /// <summary>
        /// Efetua o mergin da arvore de maleta logo após o Inicialize do objeto
        /// </summary>
        public void MergeMenuMetadados()
        {
            using (MetadadosMenuController controller = new MetadadosMenuController())
            {
                controller.MergeWithController(this.Menu);
            }
        }

        /// <summary>
        /// Coloca os parametros dentro do atributo menu, informação util para varios produtos herdados de origem virtual e manual
        /// </summary>
        /// <param name="moduleCode"></param>
        /// <param name="moduleCaption"></param>
        /// <param name="classNameRibbon"></param>
        public void SetParameters(string moduleCode, string moduleCaption, string classNameRibbon)
        {
            this.Menu.ModuleCode = moduleCode;
            this.Menu.ModuleCaption = moduleCaption;
            this.Menu.ClassNameRibbon = classNameRibbon;
            this.Menu.AssemblyName = this.GetType().Assembly.GetName().Name;
            this.Menu.ClassName = this.GetType().FullName;
        }

        #endregion
    }

}
