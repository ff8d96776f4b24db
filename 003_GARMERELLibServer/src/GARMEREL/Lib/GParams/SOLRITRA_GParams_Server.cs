using GARMEREL.Lib.Data.ORM;
using System;

namespace GARMEREL.Lib.GParams
{
    /// <summary>
    /// classe de mapeamento do objeto GPARAMS na base de dados
    /// Criado em 03/06/2014 : DB Table mapping class created from SOLRITRAObjectCreator
    /// </summary>
    public class GPARAMS : SOLRITRABaseORMDataModel, IGPARAMS_GET
    {
        /// <summary>
        /// Campo que relaciona a versão da base de dados nas funcionalidadas de atualização de versão
        /// </summary>
        public string Versaobase { get; set; }

        /// <summary>
        /// Campo CRC, utilizado para evitar que o usuário mude a parametrização diretamente na base de dados 
        /// </summary>
        public int         Controle               { get; set; }
        public int?        Errosatualiz           { get; set; }
        public string      Base                   { get; set; }
        public int?        Unifiedlogon           { get; set; }
        public int?        Portomsg               { get; set; }
        public string      Upcaselogin            { get; set; }
        public string      Usaultimacoligada      { get; set; }
        public int?        Numtentlogin           { get; set; }
        public int?        Tempousrbloq           { get; set; }
        public string      Segurancagerador       { get; set; }
        public int         Maxacessos             { get; set; }
        public string      Pais                   { get; set; }
        public int?        Numdiaslogrel          { get; set; }
        public int?        Maxacessosnet          { get; set; }
        public string      Urlportal              { get; set; }
        public string      Simbolomoeda           { get; set; }
        public int?        Diasrelagendado        { get; set; }
        public int?        Bkusacargaremota       { get; set; }
        public string      Bkipservidorcargaremota{ get ; set; }
        public string      Bkipservidorglobal     { get; set; }
        public string      Startpsw               { get; set; }
        public int         Usacodusuariorede      { get; set; }
        public int         Ldaplogon              { get; set; }
        public int         Ldapinteg              { get; set; } 
        public string      Ldapgroup              { get; set; }
        public string      Ldappath               { get; set; }
        public string      Ldapadminusername      { get; set; }
        public string      Ldapadminpassword      { get; set; }
        public int?        Ldapsenabled           { get; set; }
        public int?        Ldapremoveuser         { get; set; }
        public int         Usasegconssql          { get; set; }
        public int         Usabloqsegconssql      { get; set; }
        public int         Gravalogemail          { get; set; }
        public int?        Limpalogemail          { get; set; }
        public int         Licencacorporativa     { get; set; }
        public int         Numlicencasfull        { get; set; }
        public int         Usalicencatotvs        { get; set; }
        public int         Canusestartpsw         { get; set; }
        public string      Licenceserveraddress   { get; set; }
        public int?        Licenceserverport      { get; set; }
        public int?        Awaitlicencerelease    { get; set; }
        public int?        Controlelic            { get; set; }
        public int?        Diaslogusraction       { get; set; }
        public int?        Defaultsendermail      { get; set; }
        public string      Resourcews             { get; set; }
        public int?        Resourcewsenabled      { get; set; }
        public string      Ldappathinteg          { get; set; }
        public string      Usasegurancafilial     { get; set; }
        public string      Usasegurancaccusto     { get; set; }
        public int         Usarusuariocomoremetenteemail { get; set; }
        public int?        Idcustomlogo           { get; set; }
        public int?        Typecustomlogo         { get; set; }
        public int?        Licenceserversupervisoralert { get; set; }
        public string      Reccreatedby           { get; set; }
        public DateTime?   Reccreatedon           { get; set; }
        public string      Recmodifiedby          { get; set; }
        public DateTime?   Recmodifiedon          { get; set; }

        /// <summary>
        /// Chave de verificação de parametrização, inserido para verificar se existe equivalência 
        /// entre O GPARAMS e o licenceserver, apesar de básica, o objetivo é ter um primeiro filtro.
        /// </summary>
        public string      Emergencykey           { get; set; }
        public string      Fluigmetadataidp       { get; set; }
        public string      Fluigmetadatasp        { get; set; }
        public string      Fluigcertificadoidp    { get; set; }
        public string      Fluigcertificadosp     { get; set; }
        /// <summary>
        /// Campo que relaciona o código de acesso padrão no fluig, esse campo deve ser do tipo texto, 
        /// e já está relacionado no banco de dados, a mudança no seu tamanho deve ser feita pelo DBMS antes de atualizar o schema.
        /// IdEnvelope do Fluig. Normalmente utilizado somente pelos TDNs para configurar o Integração Contínua do produto.
        /// </summary>
        public string      Codacessodefault       { get; set; }

        /// <summary>
        /// Campo que indica qual é o tipo de integração do GARMEREL com o FLUIG.
        /// </summary>
        public int?        Fluigtipointegracao    { get; set; }

        /// <summary>
        /// SAML 2.0 Novo. Campo que armazena o caminho do IDP do Portal Fluig no GPARAM do servidor do GARMEREL.
        /// </summary>
        public string      Fluigmetadataidpportal { get; set; }

        /// <summary>
        /// SAML 2.0 Novo. Campo que armazena o certificado do IDP do Portal Fluig no GPARAM do servidor do GARMEREL.
        /// </summary>
        public string      Fluigcertificadoidpportal { get; set; }

        /// <summary>
        /// SAML 2.0 Novo. Campo que identifica qual é o clientId da aplicação GARMEREL na conta/app do Fluig.
        /// </summary>
        public string      Fluigclientidoatuh2 { get; set; }

        /// <summary>
        /// Campo que armazena a quantidade de solicitações para envio de Logs de Uso (Fluig)
        /// </summary>
        public int?        Qtdsoenviloguso        { get; set; }

        /// <summary>
        /// Campo que armazena a data de solicitação para envio de Logs de Uso (Fluig)
        /// </summary>
        public DateTime?   Datasolenviloguso      { get; set; }

        /// <summary>
        /// Campo que armazena a URL Base do FLUIG
        /// </summary>
        public string      Fluigserverurl         { get; set; }

        /// <summary>
        /// Campo que armazena o ID da Empresa no Fluig referente ao GARMEREL
        /// </summary>
        public string      Fluigidempresa         { get; set; }

        /// <summary>
        /// Campo que armazena o usuario que se comunica com o Fluig
        /// </summary>
        public string      Fluigusuario           { get; set; }

        /// <summary>
        /// Campo que armazena a senha do usuario que se comunica com o Fluig
        /// </summary>
        public string      Fluigsenha             { get; set; }

        /// <summary>
        /// Campo que armazena o consumer kay para consumir os serviços REST do Fluig
        /// </summary>
        public string      Fluigconsumerkey       { get; set; }

        /// <summary>
        /// Campo que armazena o consumer secret para consumir os serviços REST do Fluig
        /// </summary>
        public string      Fluigconsumersecret    { get; set; }

        /// <summary>
        /// Campo que armazena o IP autorizado a consumir os serviços de consulta rápida do GARMEREL (Fluig)
        /// </summary>
        public string      Fluigipconsultarapida  { get; set; }

        /// <summary>
        /// Campo que armazena a configuração da integração do FLUIG em formato JSON
        /// </summary>
        public string      Fluigconfiguration     { get; set; }

        /// <summary>
        /// Campo que armazena a configuração da integração do FLUIG Portal em formato JSON
        /// </summary>
        public string      Fluigconfigurationportal { get; set; }

        /// <summary>
        /// Campo que armazena um byte para indicar se está usando a nova sincronização do Fluig
        /// </summary>
        public int?        Fluigstatussynchronization { get; set; }

        /// <summary>
        /// Campo que armazena o codSistema que é enviado para o Fluig
        /// </summary>
        public string      Wsuserforfluig         { get; set; }

        /// <summary>
        /// Campo que armazena a senha do codSistema que é enviado para o Fluig
        /// </summary>
        public string      Wspasswordforfluig     { get; set; }
        
        public string      Urluseranalysis        { get; set; }
        
        public int         Habilitaranalisepreditiva{ get; set; }

        public int?        Environment              { get; set; }

        public int         Usasegcodcoligadaconssql { get; set; }

        public int?        Idoauthproviderautoload { get; set; }

        public int? LDAPUseNameWithCN { get; set; }

        public CompanyCRC CompanyCRC { get; set; }

        /// <summary>
        /// Id no KeyIdentifier do tenant no Licence Server
        /// </summary>
        public string Tenantid { get; set; }

        public int AllowSecureEnrolledDevices { get; set; }
    }

    /// <summary>
    /// Class for GCOLIGADA fieldset in consults
    /// </summary>
    public class CompanyCRC : SOLRITRABaseORMDataModel
    {
        public string NOMEFANTASIA { get; set; }
        public string CGC { get; set; }
        public string NOME { get; set; }
    }    
}
