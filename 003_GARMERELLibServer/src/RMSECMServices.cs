/*
 * Reads a folder tree from a remote folder service and uploads single documents to a remote
 * document service, both reached over plain HTTP. GetUrls builds the folder service address with
 * GetServiceUrl and then calls GetSubFoldes, which walks the tree depth-first from parent 0. Every
 * level of that walk appends rows to one shared DataTable, and the filled table is returned inside
 * a DataSet. SendSimpleDocument builds the document service address the same way, wraps the bytes
 * as one attachment and sends it under the current context user's name. A reply other than "OK"
 * becomes an exception.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using GARMEREL.Lib.Server.CrcBase;

using System.Linq;
using System.Data.Common;
using GARMEREL.Lib.Server.FolderService;
using GARMEREL.Con.WebService.DocumentService;
using GARMEREL.Lib.Server.Properties;

namespace GARMEREL.Lib.Server
{
    [SOLRITRAServerInfo()]
    public class RMSECMServices : SOLRITRAServer, IRMSECMServices
    {

        /// <summary>
        /// GetServiceUrl appends these names as the last path segment of the address.
        /// </summary>
        private const String FolderServiceName = "FolderService";
        private const String TokenServiceName = "TokenService";
        private const String DocumentServiceName = "DocumentService";
        private const String ColleagueGroupServiceName = "ColleagueGroupService";
        private const String ColleagueServiceName = "ColleagueService";

        public DataSet GetUrls(string server, string port, string site, string user, string pass, string empresa)
        {

            string URL = GetServiceUrl(server, port, site, FolderServiceName);

            FolderServiceService pastaService = new FolderServiceService();
            pastaService.Url = URL;

            System.Data.DataTable estruturaPasta = new System.Data.DataTable("FOLDER");
                            estruturaPasta.Columns.Add("Id",typeof(System.Int32));
                            estruturaPasta.Columns.Add("ParentID",typeof(System.Int32));
                            estruturaPasta.Columns.Add("ECM",typeof(System.String));
                            estruturaPasta.Columns.Add("ImageIndex",typeof(System.Int32));
                            estruturaPasta.Columns.Add("URL", typeof(System.String));
                            estruturaPasta.Columns.Add("INTEGRADOCHAVE", typeof(System.String));
                            estruturaPasta.Columns.Add("NOMEPASTA", typeof(System.String));

            // An empty or null company code falls back to "1". A non-numeric code makes
            // Convert.ToInt32 throw.
            if (String.IsNullOrEmpty(empresa))
                empresa = "1";

            // Parent 0 requests the top-level folders, and the recursion fills estruturaPasta with
            // everything below them.
            GetSubFoldes(ref estruturaPasta, pastaService, user, pass, Convert.ToInt32(empresa), 0);

            System.Data.DataSet ds = new System.Data.DataSet();
            ds.Tables.Add(estruturaPasta);

            return ds;
        }

        /// <summary>
        /// Makes one web request per folder visited. Each folder's row is added before its own
        /// children are fetched, so child rows directly follow their parent. An empty array ends
        /// that branch, but a null reply at any depth throws and abandons the whole walk.
        /// </summary>
        private void GetSubFoldes(ref System.Data.DataTable estruturaPasta, FolderServiceService pastaService, string usuarioIntegracao, string password, int codigoEmpresa, Int32 pastaPai)
        {
            GARMEREL.Lib.Server.FolderService.documentDto[] subfolders = new GARMEREL.Lib.Server.FolderService.documentDto[0];

            subfolders = pastaService.getSubFolders(usuarioIntegracao, password, codigoEmpresa, pastaPai, usuarioIntegracao);

            if (subfolders != null)
            {
                if (subfolders.Length > 0)
                {
                    foreach (GARMEREL.Lib.Server.FolderService.documentDto record in subfolders)
                    {
                        
                        // Each value below is written through the index Count - 1, which is the
                        // row just added.
                        estruturaPasta.Rows.Add(estruturaPasta.NewRow());
                        estruturaPasta.Rows[estruturaPasta.Rows.Count - 1]["ECM"] = record.documentDescription;
                        // Top-level folders are attached to ParentID 1. For example, folder 5 with
                        // parent 0 becomes the row Id 5, ParentID 1.
                        estruturaPasta.Rows[estruturaPasta.Rows.Count - 1]["ParentID"] = (record.parentDocumentId == 0) ? 1 : record.parentDocumentId;
                        estruturaPasta.Rows[estruturaPasta.Rows.Count - 1]["ID"] = record.documentId;
                        // The URL column holds the folder id, not an address.
                        estruturaPasta.Rows[estruturaPasta.Rows.Count - 1]["URL"] = record.documentId;
                        estruturaPasta.Rows[estruturaPasta.Rows.Count - 1]["NOMEPASTA"] = record.documentDescription;

                        GetSubFoldes(ref estruturaPasta, pastaService, usuarioIntegracao, password, codigoEmpresa, record.documentId);
                    }
                }
            }
            else
                throw new Exception(Resources.SLibErroFoundFolderECM);
        }

        private string GetServiceUrl (string server, string port, string site, string ServiceName)
        {
            string URL = "http://";
            URL += server;

            if (!string.IsNullOrEmpty(port))
                URL += ":" + port;
            if (!string.IsNullOrEmpty(site))
                URL += "/" + site + "/";

            URL += "/";
            URL += ServiceName;

            return URL;
        }

        public void SendSimpleDocument(string server, string port, string site, string user, string password, string empresa, byte[] Stream, string nomeArq, string descricaoDoc, int codPasta)
        {
            GARMEREL.Con.WebService.DocumentService.DocumentServiceService documentService = new GARMEREL.Con.WebService.DocumentService.DocumentServiceService();
            documentService.Url = GetServiceUrl(server, port, site, DocumentServiceName);
            // The password argument is passed as the token.
            string tkn = password;

            attachment newAttachment = new attachment();
            newAttachment.fileName = nomeArq;
            newAttachment.filecontent = Stream;

            List<attachment> anexos = new List<attachment>();
            anexos.Add(newAttachment);


            webServiceMessage[] result = new webServiceMessage[0];
            // The sender comes from the current context identity, not from the user parameter. The
            // call passes it twice.
            CorporePrincipal contexto = SOLRITRAContextManager.GetContextData();
            string usuario = contexto.Identity.Name; 
                
            try
            {
                result = documentService.createSimpleDocument(usuario, tkn, GARMEREL.Lib.SOLRITRAConvert.ToInt32(empresa), codPasta, usuario, descricaoDoc, anexos.ToArray());
            }
            catch (Exception)
            {
                throw;
            }

            // Only the first message is checked, case-insensitively, and its text becomes the
            // exception message.
            if (result[0].webServiceMessage1.ToUpper() != "OK")
            {
                throw new Exception(result[0].webServiceMessage1);
            }
        }   
    }
}
