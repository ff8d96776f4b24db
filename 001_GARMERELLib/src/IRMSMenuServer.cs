/*
 * Declares the menu contract. It builds menus for a controller and context, filters them by
 * permission, lists registered menus and HTML menu items, and finds system functionalities by
 * module or id. One member returning a module and functional name tuple has no operation
 * attribute, so under WCF it is an ordinary interface member that is not exposed as an operation.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;
using System.Web.Services.Protocols;
using System.ServiceModel;

namespace GARMEREL.Lib
{    
    /// <summary>
    /// Only the WCF service attribute is on the interface, although several members also carry the
    /// ASMX web method attribute.
    /// </summary>
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://www.valrelin.com/")]
    public interface IRMSMenuServer : IRMSServer, System.IDisposable {
        
        /// <summary>
        /// Full form taking controller, context, module code and caption, ribbon class name and a
        /// merge flag for a custom module. The short overload below is published as GetMenuModule.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        SOLRITRAMenu GetMenu(string controllerName, SOLRITRAContext context, string moduleCode, string moduleCaption, string classNameRibbon, bool mergeCustomModule);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="GetMenuModule")]
        SOLRITRAMenu GetMenu(string controllerName, SOLRITRAContext context);

        /// <summary>
        /// Both overloads return the API menu for a context and id. The second, published as
        /// GetMenuWithPermis1, also narrows by an array of menu tags.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        APIMenu GetMenuWithPermis(SOLRITRAContext context, string id);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="GetMenuWithPermis1")]
        APIMenu GetMenuWithPermis(SOLRITRAContext context, string[] tagsMenu, string id);

        /// <summary>
        /// Takes no context, unlike the permission-filtered calls above.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        APIMenu GetAllMenus();

        (string moduleName, string functionalName) GetNameFunctionality(string tagModule, string permissionId);

        /// <summary>
        /// Returns the full functionality list. FindSubItems then takes a sequence of
        /// functionalities and returns another sequence derived from it.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<GARMEREL.Lib.SystemFunctionality> GetAllFunctionalities();

        [global::System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.IEnumerable<GARMEREL.Lib.SystemFunctionality> FindSubItems(System.Collections.Generic.IEnumerable<GARMEREL.Lib.SystemFunctionality> module);

        /// <summary>
        /// Filters functionalities by a single menu tag string.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="GetFunctionalitiesByModule")]
        System.Collections.Generic.List<GARMEREL.Lib.SystemFunctionality> GetFunctionalitiesByModule(string tagMenu);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="FindFunctionalityById")]
        GARMEREL.Lib.SystemFunctionality FindFunctionalityById(string id);

        /// <summary>
        /// Three overloads publish as GetMenusCadastrados1 to 3. They take a context alone, or with
        /// a menu server type, or with the type and a mergeProfile flag.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="GetMenusCadastrados1")]
        System.Collections.Generic.List<GARMEREL.Lib.SOLRITRAMenu> GetMenusCadastrados(GARMEREL.Lib.SOLRITRAContext context, GARMEREL.Lib.SOLRITRAMenuServerTypeEnum type);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="GetMenusCadastrados2")]
        System.Collections.Generic.List<GARMEREL.Lib.SOLRITRAMenu> GetMenusCadastrados(GARMEREL.Lib.SOLRITRAContext context);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="GetMenusCadastrados3")]
        System.Collections.Generic.List<GARMEREL.Lib.SOLRITRAMenu> GetMenusCadastrados(GARMEREL.Lib.SOLRITRAContext context, GARMEREL.Lib.SOLRITRAMenuServerTypeEnum type, bool mergeProfile);

        /// <summary>
        /// Takes only a flag saying whether the HTML items come back with their policies.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="GetMenuHtml")]
        System.Collections.Generic.List<GARMEREL.Lib.SOLRITRAMenuItemHtml> GetMenuHtml(bool returnWithPolicies);

        /// <summary>
        /// Published as GetMenuWeb and GetMenuWeb1. The first returns a list for a context, and the
        /// second returns one menu for a controller name.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="GetMenuWeb")]
        System.Collections.Generic.List<GARMEREL.Lib.SOLRITRAMenu> GetMenuWeb(GARMEREL.Lib.SOLRITRAContext context);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="GetMenuWeb1")]
        GARMEREL.Lib.SOLRITRAMenu GetMenuWeb(string controllerName, GARMEREL.Lib.SOLRITRAContext context);

        /// <summary>
        /// Returns custom menus as a DataTable with no filter arguments.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        System.Data.DataTable GetCustomMenus();
    }
}
