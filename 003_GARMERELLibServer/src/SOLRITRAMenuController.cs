/*
 * Base component for a module's menu. It builds a SOLRITRAMenu, and subclasses fill it in
 * OnInitialize once Initialize supplies the context. It can also append a page from a custom
 * controller found by reflection, or merge entries defined in metadata. The Obsolete attribute
 * with error set to true turns any use of this type into a compile error.
 */
using System;
using System.ComponentModel;

namespace GARMEREL.Lib.Server
{
	[Obsolete("A Ancestral do Controller de Menu deve ser alterada para o GARMEREL.Lib.SOLRITRAMenuBaseController", true)]
	public class SOLRITRAMenuController : Component
	{
		private IContainer components = null;

		protected SOLRITRAMenu Menu;
		protected string _moduleCode = null;
		protected SOLRITRAContext Context { get; private set; }

		public string ModuleCode
		{
			get { return _moduleCode; }
			set { _moduleCode = value; }
		}

		public SOLRITRAMenuController()
		{
			this.InitializeComponent();
		}

		public void Initialize(SOLRITRAContext context)
		{
			// Context is set before OnInitialize runs, since overrides and MergeMenuCustomizacao
			// read it.
			Context = context;
			OnInitialize();
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.Menu = new SOLRITRAMenu();
			this.Menu.Name = "Name";
		}

		protected virtual void OnInitialize()
		{

		}

		public SOLRITRAMenu GetMenu()
		{
			return Menu;
		}

		public void MergeMenuCustomizacao()
		{
			//Customização
			var type = Type.GetType("GARMEREL.Lib.Client.Custom.CustomMenuController, GARMEREL.Lib.Client.Custom");
			// Type.GetType returns null when the custom assembly or type is absent, and the merge
			// is then skipped. When the type is present it needs a constructor that takes the
			// module code, and only its first page is appended.
			if (type != null)
			{
				var ctrl = (SOLRITRAMenuController)Activator.CreateInstance(type, _moduleCode);
				ctrl.Initialize(Context);
				var newTabs = ctrl.GetMenu().Pages[0];
				Menu.Pages.Add(newTabs);
			}
		}

		public void MergeMenuMetadados()
		{
			using (var metaMenu = new MetadadosMenuController())
			{
				metaMenu.MergeWithController(Menu);
			}
		}

		public void SetParameters(string moduleCode, string moduleCaption, string classNameRibbon)
		{
			Menu.ModuleCode = moduleCode;
			Menu.ModuleCaption = moduleCaption;
			Menu.ClassNameRibbon = classNameRibbon;
			// Uses the runtime type, so a subclass records its own assembly and class name.
			Menu.AssemblyName = this.GetType().Assembly.GetName().Name;
			Menu.ClassName = this.GetType().FullName;
		}
	}
}
