/*
 * WCF contract for SAML and identity integration. It reports whether integration is in use,
 * required, disabled or limited to single sign-on. It returns assertion data for Windows, web and
 * web API clients, and client, company and application IDs, base and launch addresses and sign-on
 * and logout services per origin. It maps between user codes and identity user IDs and from a
 * company ID to a company code, and it records login sessions by request id, with or without a
 * date.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace GARMEREL.Lib
{
	[ServiceContract(Namespace="http://www.valrelin.com/")]
	public interface IRMSSAMLIntegration : IRMSServer, IDisposable
	{
		/// <summary>
		/// WCF needs a unique name for each operation, so overloads such as this pair are told
		/// apart by the Name values.
		/// </summary>
		[OperationContract(Name = "UseSAMLIntegrationRequired1")]
		bool UseSAMLIntegrationRequired();
		[OperationContract(Name = "UseSAMLIntegrationRequired2")]
		bool UseSAMLIntegrationRequired(string codUsuario);
		[OperationContract(Name = "SAMLIntegrationDisable")]
		bool SAMLIntegrationDisable();
		[OperationContract(Name = "UseSAMLIntegration")]
		bool UseSAMLIntegration();
		[System.Web.Services.WebMethod]
		[OperationContract(Name = "GetAssertionWindows")]
		string GetAssertionWindows();
		[OperationContract(Name = "GetAssertionURL")]
		string GetAssertionURL();
		/// <summary>
		/// Clients see this operation as GetAssertionWindows2, not under its method name
		/// GetAssertionWin.
		/// </summary>
		[System.Web.Services.WebMethod]
		[OperationContract(Name = "GetAssertionWindows2")]
		Dictionary<string, string> GetAssertionWin();
		[System.Web.Services.WebMethod]
		[OperationContract(Name="GetAssertionWeb")]
		Dictionary<string, string> GetAssertionWeb();
		[System.Web.Services.WebMethod]
		[OperationContract(Name="GetAssertionWebApi")]
		string GetAssertionWebApi();
		[System.Web.Services.WebMethod]
		[OperationContract(Name="GetClientID")]
		string GetClientID();
		[System.Web.Services.WebMethod]
		[OperationContract(Name="GetCompanyID")]
		string GetCompanyID();
		[System.Web.Services.WebMethod]
		[OperationContract(Name="GetBaseAddress")]
		string GetBaseAddress();
		[System.Web.Services.WebMethod]
		[OperationContract(Name="GetApplicationIDWin")]
		string GetApplicationIDWin();
		[System.Web.Services.WebMethod]
		[OperationContract(Name="GetApplicationIDWeb")]
		string GetApplicationIDWeb();
		[System.Web.Services.WebMethod]
		[OperationContract(Name="GetFluigIdentityConfigurationFromDatabase")]
		string GetFluigIdentityConfigurationFromDatabase(SOLRITRAMenuServerTypeEnum type);
		[System.Web.Services.WebMethod]
		[OperationContract(Name="GetUriLaunchPad")]
		string GetUriLaunchPad();
		[System.Web.Services.WebMethod]
		[OperationContract(Name="IsProcessQueueIdentity")]
		bool IsProcessQueueIdentity();
		[System.Web.Services.WebMethod]
		[OperationContract(Name="IsSynchronizing")]
		bool IsSynchronizing();
		[OperationContract(Name="GetUserIDFluigIdentity")]
		string GetUserIDFluigIdentity();
		[OperationContract(Name="GetUserIDFluigIdentity1")]
		string GetUserIDFluigIdentity(string codusuario);
		[OperationContract(Name="GetUserFromUserIDFluigIdentity")]
		string GetUserFromUserIDFluigIdentity(string userIdFluigIdentity);
		/// <summary>
		/// The operation name GetColigadaFromCompanyID differs from the method name
		/// GetColigadaByCompanyID, and clients call it by the former.
		/// </summary>
		[OperationContract(Name="GetColigadaFromCompanyID")]
		int GetColigadaByCompanyID(string companyId);
		[OperationContract(Name = "UseSAMLIntegrationOnlySSORequired")]
		bool UseSAMLIntegrationOnlySSORequired();
		[OperationContract(Name = "UseSAMLIntegrationOnlySSO")]
		bool UseSAMLIntegrationOnlySSO();
		/// <summary>
		/// CreateSessionLogin2 is the overload that also takes the request date.
		/// </summary>
		[OperationContract(Name = "CreateSessionLogin2")]
		void CreateSessionLogin(string idRequest, DateTime dataRequest);
		[OperationContract(Name = "CreateSessionLogin1")]
		void CreateSessionLogin(string idRequest);
		[OperationContract]
		string IsIntegrated();
		[OperationContract]
		SOLRITRALibSAML.typeIntegrationSAML IsIntegratedFluig();
		[OperationContract]
		string GetSingleLogoutService(SOLRITRAMenuServerTypeEnum origin);
		[OperationContract]
		string GetSingleSignOnService(SOLRITRAMenuServerTypeEnum origin);
		[OperationContract]
		bool IsFluigIdentityIntegration(SOLRITRAMenuServerTypeEnum origin);
		/// <summary>
		/// The params array lets a caller pass any number of method names in one call; the result
		/// is a string-keyed dictionary.
		/// </summary>
		[System.Web.Services.WebMethod]
		[OperationContract]
		Dictionary<string, object> GetIntegrationInfo(SOLRITRAMenuServerTypeEnum origin, params string[] methodsName);
	}
}
