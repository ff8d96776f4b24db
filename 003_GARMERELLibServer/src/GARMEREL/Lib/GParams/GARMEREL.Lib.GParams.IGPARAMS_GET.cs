/*
 * Exposes the fields of one GPARAMS record as typed properties, so other code can read them
 * through this interface alone. The types tell what a field may hold: a nullable int or DateTime
 * may be absent, while a plain int always carries a value. Only three members are settable:
 * LDAPUseNameWithCN, CompanyCRC and AllowSecureEnrolledDevices. All the others are read-only
 * through this interface.
 */
using System;
using GARMEREL.Lib;

namespace GARMEREL.Lib.GParams
{
	/// <summary>
	/// Interface genérica associada a qualquer registro da tabelas GPARAMS.
	/// Esta implementação tem como principal objetivo disponibilizar métodos para acesso as suas propriedades, a partir de classes que não utilizaram a DLL solritraLibSecurityServer.
	/// Como exemplo, pode-se citar a classe solritraLibSecurity.dll que necessita de acesso as propriedades desta classe, mas não através de prendência desta DLL.
	/// </summary>	
    public interface IGPARAMS_GET
    {
        /// <summary>
        /// String members have no separate nullable marker, so callers should be ready for null as
        /// well as empty text.
        /// </summary>
        string Base { get; }
        string Bkipservidorcargaremota { get; }
        string Bkipservidorglobal { get; }
        /// <summary>
        /// Unlike the plain int members such as Canusestartpsw, this one is int?, so check HasValue
        /// before reading it.
        /// </summary>
        int? Bkusacargaremota { get; }
        int Canusestartpsw { get; }
        string Codacessodefault { get; }
        int Controle { get; }
        int? Controlelic { get; }
        /// <summary>
        /// A nullable DateTime, so a record may carry no date here.
        /// </summary>
        DateTime? Datasolenviloguso { get; }
        int? Defaultsendermail { get; }
        int? Diaslogusraction { get; }
        int? Diasrelagendado { get; }
        string Emergencykey { get; }
        int? Environment { get; }
        int? Errosatualiz { get; }
        string Fluigcertificadoidp { get; }
        string Fluigcertificadoidpportal { get; }
        string Fluigcertificadosp { get; }
        string Fluigclientidoatuh2 { get; }
        string Fluigconfiguration { get; }
        string Fluigconfigurationportal { get; }
        string Fluigconsumerkey { get; }
        string Fluigconsumersecret { get; }
        string Fluigidempresa { get; }
        string Fluigipconsultarapida { get; }
        string Fluigmetadataidp { get; }
        string Fluigmetadataidpportal { get; }
        string Fluigmetadatasp { get; }
        string Fluigsenha { get; }
        string Fluigserverurl { get; }
        int? Fluigtipointegracao { get; }
        string Fluigusuario { get; }
        int Gravalogemail { get; }
        int Habilitaranalisepreditiva { get; }
        int? Idcustomlogo { get; }
        int? Idoauthproviderautoload { get; }
        string Ldapadminpassword { get; }
        string Ldapadminusername { get; }
        string Ldapgroup { get; }
        int Ldapinteg { get; }
        int Ldaplogon { get; }
        string Ldappath { get; }
        string Ldappathinteg { get; }
        int? Ldapsenabled { get; }
        int? Ldapremoveuser { get; }
        int Licencacorporativa { get; }
        string Licenceserveraddress { get; }
        int? Licenceserverport { get; }
        int? Licenceserversupervisoralert { get; }
        int? Awaitlicencerelease { get; }
        int? Limpalogemail { get; }
        int Maxacessos { get; }
        int? Maxacessosnet { get; }
        int? Numdiaslogrel { get; }
        int Numlicencasfull { get; }
        int? Numtentlogin { get; }
        string Pais { get; }
        int? Portomsg { get; }
        int? Qtdsoenviloguso { get; }
        /// <summary>
        /// These four pair a string with a nullable DateTime. Either timestamp may be empty even
        /// when its string is set.
        /// </summary>
        string Reccreatedby { get; }
        DateTime? Reccreatedon { get; }
        string Recmodifiedby { get; }
        DateTime? Recmodifiedon { get; }
        string Resourcews { get; }
        int? Resourcewsenabled { get; }
        string Segurancagerador { get; }
        string Simbolomoeda { get; }
        string Startpsw { get; }
        int? Tempousrbloq { get; }
        int? Typecustomlogo { get; }
        int? Unifiedlogon { get; }
        string Upcaselogin { get; }
        string Urlportal { get; }
        string Urluseranalysis { get; }
        int Usabloqsegconssql { get; }
        int Usacodusuariorede { get; }
        int Usalicencatotvs { get; }
        int Usarusuariocomoremetenteemail { get; }
        int Usasegcodcoligadaconssql { get; }
        int Usasegconssql { get; }
        string Usasegurancaccusto { get; }
        string Usasegurancafilial { get; }
        string Usaultimacoligada { get; }
        string Versaobase { get; }
        string Wspasswordforfluig { get; }
        string Wsuserforfluig { get; }

        /// <summary>
        /// Settable and nullable, so an implementation accepts writes here and the value can be
        /// cleared by assigning null.
        /// </summary>
        int? LDAPUseNameWithCN { get; set; }

        /// <summary>
        /// Gets ou Sets para uso do checksum nos parametros.
        /// </summary>
        CompanyCRC CompanyCRC { get; set; }

        /// <summary>
        /// Read-only string, like most members.
        /// </summary>
        string Tenantid { get; }

        /// <summary>
        /// Settable but not nullable, so unlike LDAPUseNameWithCN it cannot be cleared with null
        /// and always holds an int.
        /// </summary>
        int AllowSecureEnrolledDevices { get; set; }
    }
}
