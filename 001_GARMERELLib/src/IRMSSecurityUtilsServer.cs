/*
 * Security services marked for both WCF and ASMX use. They cover password change and start
 * validation, supervisor checks, emergency key handling, and field visibility and read-only
 * checks. They also return property metadata, extended security text for a table, and the users of
 * a profile. Other calls define permissions for actions and modules, update a user's e-mail, and
 * encrypt and decrypt text with a key the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace GARMEREL.Lib
{
	[ServiceContract(Namespace="http://www.valrelin.com/")]
	[System.Web.Services.WebServiceBinding(Namespace="http://www.valrelin.com/", ConformsTo=System.Web.Services.WsiProfiles.BasicProfile1_1, EmitConformanceClaims=true)]
	[System.Web.Services.WebServiceAttribute(Namespace="http://www.valrelin.com/")]
	public interface IRMSSecurityUtilsServer : IRMSServer, IDisposable
	{
		/// <summary>
		/// Takes the current password, the new one and its confirmation together with the caller's
		/// context.
		/// </summary>
		[System.Web.Services.WebMethod]
		[OperationContract]
		void UpdatePassword(SOLRITRAContext context, string old, string updated, string confirmation);
		[System.Web.Services.WebMethod]
		[OperationContract]
		bool IsSupervisor(string codSistema, int codColigada, string codUsuario);
		[System.Web.Services.WebMethod]
		[OperationContract]
		bool IsSupervisorInSomeCompany(string codSistema, string codUsuario);
		/// <summary>
		/// The WCF operation is named VldStartPsw1 even though the method has no overload in this
		/// contract.
		/// </summary>
		[System.Web.Services.WebMethod]
		[OperationContract(Name = "VldStartPsw1")]
		int VldStartPsw();
		[System.Web.Services.WebMethod]
		[OperationContract]
		bool CheckEmergencyKey(byte[] emergencyFile, int codColigada, DateTime systemDate);
		/// <summary>
		/// GetEmergencyKey, Decrypt and Encrypt carry no WebMethod, so they are WCF operations
		/// only.
		/// </summary>
		[OperationContract]
		byte[] GetEmergencyKey();
		[System.Web.Services.WebMethod]
		[OperationContract]
		bool FieldIsVisible(int codColigada, string codSistema, string codUsuario, string tableName, string fieldName);
		[System.Web.Services.WebMethod]
		[OperationContract]
		bool FieldIsReadOnly(int codColigada, string codSistema, string codUsuario, string tableName, string fieldName);
		/// <summary>
		/// Takes a list of property DTOs and returns a list of the same type.
		/// </summary>
		[System.Web.Services.WebMethod]
		[OperationContract]
		List<SOLRITRAPropertyAttributeDTO> GetProperiesInfo(int codColigada, string codSistema, string codUsuario, List<SOLRITRAPropertyAttributeDTO> propertiesList);
		[System.Web.Services.WebMethod]
		[OperationContract]
		string GetExtSecurity(string tabela, bool prefixTable, int codColigada, bool allowGlobal, string codSistema, string codUsuario);
		[System.Web.Services.WebMethod]
		[OperationContract]
		System.Data.DataTable GetUsrPerfil(string codSistema, string codPerfil);
		/// <summary>
		/// The params array lets one call pass any number of permission modes for a single action.
		/// </summary>
		[System.Web.Services.WebMethod]
		[OperationContract]
		void DefinePermission(string action, params PermitionMode[] permitionMode);
		[System.Web.Services.WebMethod]
		[OperationContract]
		void DefineModulePermission(string module, bool allow);
		[System.Web.Services.WebMethod]
		[OperationContract]
		void UpdateEmailUsuario(string codUsuario, string email);
		[System.Web.Services.WebMethod]
		[OperationContract]
		string GetWSUserForFluig();
		/// <summary>
		/// Whether the user is a supervisor is passed in by the caller as isSupervisor.
		/// </summary>
		[System.Web.Services.WebMethod]
		[OperationContract]
		bool CheckTagPermissionOrSupervisorByModule(int codcoligada, string codsistema, string codusuario, string tagmenu, bool isSupervisor);
		[OperationContract]
		string Decrypt(string text, string key);
		[OperationContract]
		string Encrypt(string text, string key);
	}
}
