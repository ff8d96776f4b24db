/*
 * Serves the REST data API of the FrameHTML by handing every request to one module instance,
 * created on first use. Listing and user-data calls return strings, the WADL and XSD calls return
 * XML documents, and the create, read, update, delete and zoom calls return the module's response
 * objects. Each of these last calls first passes the data server name, by reference, to the
 * module's validation, and only then runs the operation with that possibly rewritten name. The
 * nested schema provider builds the XSD that the module uses for both the schema and the WADL
 * requests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml.Linq;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Interfaces.FrameHTML;
using GARMEREL.Lib.Interfaces.RestService;

namespace GARMEREL.Lib.Server.FrameHTML
{
    /// <summary>
    /// SOLRITRARestBaseDataServer<br />
    /// 
    /// Descrição:
    /// Servidor que executa as operações da API REST de dados do FrameHtml (SOLRITRARestDataServer) sobre os data servers,
    /// pelo <see cref="SOLRITRARestDataServerModule"/>. <br />
    /// </summary>
    [SOLRITRAServerInfo("SOLRITRARestBaseDataServer", "A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;S;T;U;V;W;X;Y;Z;0")]
    public class SOLRITRARestBaseDataServer : SOLRITRAServer, IRMSRestBaseDataServer
    {
        #region Atributos

        /// <summary>
        /// Cache for the module; it stays null until Module is first read.
        /// </summary>
        private SOLRITRARestDataServerModule _module;

        #endregion

        #region Propriedades

        /// <summary>
        /// Módulo que executa as operações sobre os data servers.
        /// </summary>
        protected SOLRITRARestDataServerModule Module
        {
            // The first read creates the module through CreateModule and stores it, so all later
            // calls in this instance share the same module and its state.
            get { return _module ?? (_module = CreateModule<SOLRITRARestDataServerModule>()); }
        }

        #endregion

        #region Serviços e usuário

        public string GetAvailableServices(string name, int start, int limit)
        {
            // Paging goes to the module through start and limit. The resulting list is turned into
            // a JSON string with default serializer settings.
            List<SOLRITRAFrameHtmlService> services = Module.GetRestServices(name, start, limit, false);
            return SOLRITRAJsonSerializer.Serialize(services, new SOLRITRAJsonSerializerSettings());
        }

        public string GetUserData()
        {
            return Module.GetUserData();
        }

        #endregion

        #region Wadl e schema

        /// <summary>
        /// Schema (xsd) dos data servers do serviço; <paramref name="item"/> é o arquivo pedido pela Wadl (schema.xsd).
        /// </summary>
        public XDocument GetExternalGrammar(string serviceName, string item)
        {
            // The item argument is not used, so every file the WADL asks for gets the same merged
            // schema of the whole service.
            return Module.GetServiceSchema(serviceName, new SOLRITRADataSetSchemaProvider());
        }

        public XDocument GetWadl(string serviceName)
        {
            // The configured HOST is used only when the broker's IP address is null or empty;
            // otherwise the broker's address goes into the WADL.
            string hostName = string.IsNullOrEmpty(SOLRITRABrokerModule.IPAddress) ? Settings.Default.GetValue<string>(RMSCONFIGOPTIONSENUM.HOST, true) : SOLRITRABrokerModule.IPAddress;
            // The port is stored with its colon, so an HTTPPORT of 8051 becomes ":8051", ready to
            // follow the host name.
            string port = ":" + Settings.Default.GetValue<int>(RMSCONFIGOPTIONSENUM.HTTPPORT, true);
            return Module.GetServiceWadl(serviceName, hostName, port, new SOLRITRADataSetSchemaProvider());
        }

        #endregion

        #region CRUD

        public SOLRITRAFrameHtmlResponse Create(SOLRITRAContext context, string data, string dataServerName)
        {
            // Validation must run first, because it can rewrite dataServerName and the operation
            // below has to use the rewritten value.
            PrepareDataServer(ref dataServerName);
            return Module.CreateRecord(context, dataServerName, data, null);
        }

        public SOLRITRAFrameHtmlResponse Delete(SOLRITRAContext context, string data, string dataServerName, string id)
        {
            PrepareDataServer(ref dataServerName);
            return Module.DeleteRecord(context, dataServerName, id, data, null);
        }

        public SOLRITRAFrameHtmlResponse Get(SOLRITRAContext context, string dataServerName, string id)
        {
            PrepareDataServer(ref dataServerName);
            return Module.GetRecord(context, dataServerName, id, null);
        }

        public SOLRITRAFrameHtmlResponse GetAll(SOLRITRAContext context, string dataServerName, int start, int limit, string filter)
        {
            PrepareDataServer(ref dataServerName);
            return Module.GetAllRecords(context, dataServerName, start, limit, filter, null);
        }

        public SOLRITRAFrameHtmlResponse Update(SOLRITRAContext context, string data, string dataServerName, string id)
        {
            PrepareDataServer(ref dataServerName);
            return Module.UpdateRecord(context, dataServerName, id, data, null);
        }

        public SOLRITRAFrameHtmlResponse UpdatePartial(SOLRITRAContext context, string data, string dataServerName, string id)
        {
            PrepareDataServer(ref dataServerName);
            return Module.UpdateRecordPartial(context, dataServerName, id, data, null);
        }

        /// <summary>
        /// This is the only operation that returns the generic response type, which carries the
        /// zoom record as an object.
        /// </summary>
        public SOLRITRAFrameHtmlResponse<object> GetForZoom(SOLRITRAContext context, string dataServerName, string resultFields, string search)
        {
            PrepareDataServer(ref dataServerName);
            return Module.GetRecordForZoom(context, dataServerName, resultFields, search, null);
        }

        public SOLRITRAFrameHtmlResponse GetAllForZoom(SOLRITRAContext context, string dataServerName, int start, int limit, string filter)
        {
            PrepareDataServer(ref dataServerName);
            return Module.GetAllForZoom(context, dataServerName, start, limit, filter, null);
        }

        #endregion

        #region Métodos privados

        /// <summary>
        /// Limpa o nome do data server; o data server se inicializa (usuário e conexão) dentro do módulo, que devolve
        /// as falhas como mensagens da resposta.
        /// </summary>
        private void PrepareDataServer(ref string dataServerName)
        {
            // The ref argument lets the module hand the cleaned name back to every CRUD method
            // that calls this.
            Module.ValidateDataServer(ref dataServerName);
        }

        #endregion

        #region Tipos aninhados

        /// <summary>
        /// Schema dos data servers: o xsd do DataSet de cada um, num único xs:schema.
        /// </summary>
        private class SOLRITRADataSetSchemaProvider : IRMSSchemaProvider
        {
            /// <summary>
            /// The XSD of each data server's DataSet is merged under a single xs:schema root.
            /// </summary>
            public XDocument GetSchema(List<SOLRITRARestDataServerInfo> serverInfoList)
            {
                XNamespace xs = "http://www.w3.org/2001/XMLSchema";
                // The xs prefix is declared on the root so that the copied elements serialize as
                // xs:element and not with a generated prefix.
                XElement schema = new XElement(xs + "schema", new XAttribute(XNamespace.Xmlns + "xs", xs.NamespaceName));

                // A null list is treated as empty, which gives a schema root with no children.
                foreach (SOLRITRARestDataServerInfo info in serverInfoList ?? new List<SOLRITRARestDataServerInfo>())
                {
                    DataSet dataSet = info.DataSet;
                    // A data server without a DataSet adds nothing to the schema.
                    if (dataSet == null)
                        continue;

                    // Only the top-level xs:element children of each DataSet schema are copied.
                    // They are appended in list order, with no check for repeated names.
                    using (StringReader reader = new StringReader(dataSet.GetXmlSchema()))
                        schema.Add(XDocument.Load(reader).Root.Elements(xs + "element"));
                }

                return new XDocument(schema);
            }
        }

        #endregion
    }
}
