/*
 * Declares the mail sending contract. It has fourteen Send overloads, each with its own wire name
 * from Send1 to Send14, plus logging, cache clearing and lookups of user, company and system
 * sender addresses. Most of the older overloads take sender, recipients, body and attachments as
 * loose arguments and are marked obsolete with a warning that points to the overload taking the
 * mail parameters class. Send8, Send13 and Send14 are not marked obsolete.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.ServiceModel;
using GARMEREL.Lib;


namespace GARMEREL.Lib
{    
    /// <summary>
    /// The binding attribute claims WS-I Basic Profile 1.1 conformance, as in the other contracts.
    /// </summary>
    [System.Web.Services.WebServiceAttribute(Namespace="http://www.valrelin.com/")]
    [System.Web.Services.WebServiceBindingAttribute(Namespace="http://www.valrelin.com/", ConformsTo = System.Web.Services.WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true)]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://www.valrelin.com/")]
    public interface IRMSMailServer : IRMSServer, System.IDisposable {
        
        /// <summary>
        /// Send1: sender object, a single "to" string, subject, body and an html flag. Obsolete
        /// without the error flag, so callers still compile and only get a warning.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="Send1")]
        [global::System.ObsoleteAttribute("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        void Send(string codSistema, int codColigada, string codUsuario, SOLRITRAMailSender sender, string to, string subject, string body, bool html);

        /// <summary>
        /// Send2 adds cc, bcc and attachments passed as a StringCollection.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="Send2")]
        [global::System.ObsoleteAttribute("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        void Send(string codSistema, int codColigada, string codUsuario, SOLRITRAMailSender sender, string to, string cc, string bcc, string subject, string body, System.Collections.Specialized.StringCollection attachs, bool html);

        /// <summary>
        /// Send3 and Send4 repeat Send1 and Send2 but give the sender as a separate name and
        /// address instead of a sender object.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="Send3")]
        [global::System.ObsoleteAttribute("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        void Send(string codSistema, int codColigada, string codUsuario, string senderName, string senderAddr, string to, string subject, string body, bool html);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="Send4")]
        [global::System.ObsoleteAttribute("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        void Send(string codSistema, int codColigada, string codUsuario, string senderName, string senderAddr, string to, string cc, string bcc, string subject, string body, System.Collections.Specialized.StringCollection attachs, bool html);

        /// <summary>
        /// Send5 attaches a single file as a byte array with its name.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="Send5")]
        [global::System.ObsoleteAttribute("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        void Send(string codSistema, int codColigada, string codUsuario, string sender, string senderAddr, string to, string cc, string bcc, string subject, string body, byte[] fileBytes, string attachName, bool html);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="Send6")]
        [global::System.ObsoleteAttribute("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        void Send(string codSistema, int codColigada, string codUsuario, SOLRITRAMailSender sender, string to, string cc, string bcc, string subject, string body, byte[] fileBytes, string attachName, bool html);

        /// <summary>
        /// Send7 takes attachments as a dictionary of name to bytes, so two attachments cannot
        /// share a name.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="Send7")]
        [global::System.ObsoleteAttribute("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        void Send(string codSistema, int codColigada, string codUsuario, SOLRITRAMailSender sender, string to, string cc, string bcc, string subject, string body, System.Collections.Generic.Dictionary<string, byte[]> lstFilesAttach, bool html);

        /// <summary>
        /// Send8 is not obsolete. It is the only overload that takes the mail server, credentials,
        /// auth flag, domain, port and SSL setting directly.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="Send8")]
        void Send(string server, string user, string pass, bool auth, string domain, int port, bool SSL, string codSistema, int codColigada, string codUsuario, string sender, string senderAddr, string to, string cc, string bcc, string subject, string body, System.Collections.Specialized.StringCollection attachs, bool html);

        /// <summary>
        /// Send9 through Send12 take to, cc and bcc as string lists instead of single strings, with
        /// dictionary or StringCollection attachments.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="Send9")]
        [global::System.ObsoleteAttribute("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        void Send(string codSistema, int codColigada, string codUsuario, SOLRITRAMailSender sender, System.Collections.Generic.List<string> to, System.Collections.Generic.List<string> cc, System.Collections.Generic.List<string> bcc, string subject, string body, System.Collections.Generic.Dictionary<string, byte[]> lstFilesAttach, bool html);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="Send10")]
        [global::System.ObsoleteAttribute("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        void Send(string codSistema, int codColigada, string codUsuario, string sender, string senderAddr, System.Collections.Generic.List<string> to, System.Collections.Generic.List<string> cc, System.Collections.Generic.List<string> bcc, string subject, string body, System.Collections.Generic.Dictionary<string, byte[]> lstFilesAttach, bool html);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="Send11")]
        [global::System.ObsoleteAttribute("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        void Send(string codSistema, int codColigada, string codUsuario, string sender, string senderAddr, System.Collections.Generic.List<string> to, System.Collections.Generic.List<string> cc, System.Collections.Generic.List<string> bcc, string subject, string body, System.Collections.Specialized.StringCollection attachs, bool html);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="Send12")]
        [global::System.ObsoleteAttribute("Utilize o método send que recebe como parâmetro a classe de parâmetros do e-mail")]
        void Send(string codSistema, int codColigada, string codUsuario, SOLRITRAMailSender sender, System.Collections.Generic.List<string> to, System.Collections.Generic.List<string> cc, System.Collections.Generic.List<string> bcc, string subject, string body, System.Collections.Specialized.StringCollection attachs, bool html);

        /// <summary>
        /// Send13 takes everything in one mail parameters object. This is the form the obsolete
        /// overloads' message points callers to.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="Send13")]
        void Send(SOLRITRAMailParams mailParams);

        /// <summary>
        /// Send14 is the same as Send13 with an extra company code argument.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="Send14")]
        void Send(SOLRITRAMailParams mailParams, int codColigada);

        /// <summary>
        /// Takes the same parameters object as Send13, so a message can be logged with the data
        /// used to send it.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        void LogMail(SOLRITRAMailParams mailParams);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        void ClearCache();

        /// <summary>
        /// Each sender lookup returns a name and an address through out parameters: from a user
        /// code, from a company code, or with no input for the system sender.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        void GetUserMail(string codUsuario, out string senderName, out string senderAddr);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        void GetCompanyMail(int coligada, out string senderName, out string senderAddr);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        void GetSystemMail(out string senderName, out string senderAddr);

        /// <summary>
        /// Returns a dictionary of lists of addresses for the given user and company.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> GetEmailsUserAndCompanyAndSystem(string userCode, int coligadaCode);

        /// <summary>
        /// Exposed only through the WCF attribute and returns a sender object.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute()]
        SOLRITRAMailSender GetMailSender();
    }
}
