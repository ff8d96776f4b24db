/*
 * Exposes REST endpoints that each ask the broker for a "SOLRITRARestBaseDataServer" instance,
 * forward the call to it inside a using block, and return the result as a stream. The discovery
 * calls (services, user data, grammar, WADL) pass back the base server's text or XML unchanged.
 * The data calls (Create, Delete, Get, GetAll, Update, UpdatePartial) forward this server's
 * Context and, where present, the request body read into a string. They then serialize the
 * returned frame response to JSON with custom converters. Every method first sets the content type
 * on WebOperationContext.Current, so it has to run inside a WCF web request.
 */
using System;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;
using System.Xml.Linq;
using System.IO;
using System.ServiceModel.Activation;
using GARMEREL.Lib.Communications;

namespace GARMEREL.Lib.Server.FrameHTML
{
    /// <summary>
    /// IncludeExceptionDetailInFaults sends exception details back to the caller inside SOAP/WCF
    /// faults.
    /// </summary>
    [SOLRITRAServerInfo("SOLRITRARestDataServer", "A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;S;T;U;V;W;X;Y;Z;0"), 
    ServiceBehavior(IncludeExceptionDetailInFaults = true),
    SOLRITRARestRawService, SOLRITRAIgnoreWCFBinding]
    public sealed class SOLRITRARestDataServer : SOLRITRAFrameHtmlBaseServer, IRMSRestDataServer
    {
        public Stream GetAvailableServices(string name, int start, int limit)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = CONTENT_TYPE_APP_JSON;
            // The broker-created service is disposed when the using block ends. The MemoryStream
            // already holds its own copy of the bytes, so the returned stream outlives the
            // service.
            using (IRMSRestBaseDataServer service = SOLRITRABroker.CreateServer<IRMSRestBaseDataServer>("SOLRITRARestBaseDataServer"))
            {
                var result = service.GetAvailableServices(name, start, limit);

                // The JSON text is encoded as UTF-8 to match the declared content type.
                // Encoding.GetBytes throws on a null string.
                return new MemoryStream(Encoding.UTF8.GetBytes(result));
            }
        }

        public Stream GetUserData()
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = CONTENT_TYPE_APP_JSON;
            using (IRMSRestBaseDataServer service = SOLRITRABroker.CreateServer<IRMSRestBaseDataServer>("SOLRITRARestBaseDataServer"))
            {
                var result = service.GetUserData();

                return new MemoryStream(Encoding.UTF8.GetBytes(result));
            }
        }

        public Stream GetExternalGrammar(string serviceName, string item)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = CONTENT_TYPE_APP_XML;
            using (IRMSRestBaseDataServer service = SOLRITRABroker.CreateServer<IRMSRestBaseDataServer>("SOLRITRARestBaseDataServer"))
            {
                var result = service.GetExternalGrammar(serviceName, item);

                // The XML result is written into a stream by the shared helper rather than encoded
                // here.
                return SOLRITRAFrameHtmlUtils.SaveXmlIntoStream(result);
            }
        }

        public Stream GetWadl(string serviceName)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = CONTENT_TYPE_APP_XML;
            using (IRMSRestBaseDataServer service = SOLRITRABroker.CreateServer<IRMSRestBaseDataServer>("SOLRITRARestBaseDataServer"))
            {
                var result = service.GetWadl(serviceName);

                return SOLRITRAFrameHtmlUtils.SaveXmlIntoStream(result);
            }
        }

        public Stream Create(Stream data, string dataServerName)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = CONTENT_TYPE_APP_JSON;
            using (IRMSRestBaseDataServer service = SOLRITRABroker.CreateServer<IRMSRestBaseDataServer>("SOLRITRARestBaseDataServer"))
            {
                // The whole request body is read into a string before forwarding, so the base
                // server receives text, not the stream.
                var frameResponse = service.Create(this.Context, SOLRITRAFrameHtmlUtils.StreamToString(data), dataServerName);

                string serializedResult = null;
                // The status is adjusted before serialization. Either way the serialized frame
                // response is still returned as the body, so clients get the messages even with a
                // 500.
                SetResponseHttpStatusCode(frameResponse);
                serializedResult = SOLRITRAJsonSerializer.Serialize(frameResponse, new SOLRITRAJsonSerializerSettings() { UseCustomConverters = true });

                return SOLRITRAFrameHtmlUtils.StringToStream(serializedResult);
            }
        }

        public Stream Delete(Stream data, string dataServerName, string id)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = CONTENT_TYPE_APP_JSON;
            using (IRMSRestBaseDataServer service = SOLRITRABroker.CreateServer<IRMSRestBaseDataServer>("SOLRITRARestBaseDataServer"))
            {
                var frameResponse = service.Delete(this.Context, SOLRITRAFrameHtmlUtils.StreamToString(data), dataServerName, id);

                string serializedResult = null;
                SetResponseHttpStatusCode(frameResponse);
                serializedResult = SOLRITRAJsonSerializer.Serialize(frameResponse, new SOLRITRAJsonSerializerSettings() { UseCustomConverters = true });

                return SOLRITRAFrameHtmlUtils.StringToStream(serializedResult);
            }
        }

        public Stream Get(string dataServerName, string id)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = CONTENT_TYPE_APP_JSON;
            using (IRMSRestBaseDataServer service = SOLRITRABroker.CreateServer<IRMSRestBaseDataServer>("SOLRITRARestBaseDataServer"))
            {
                var frameResponse = service.Get(this.Context, dataServerName, id);

                string serializedResult = null;
                SetResponseHttpStatusCode(frameResponse);
                serializedResult = SOLRITRAJsonSerializer.Serialize(frameResponse, new SOLRITRAJsonSerializerSettings() { UseCustomConverters = true });

                return SOLRITRAFrameHtmlUtils.StringToStream(serializedResult);
            }
        }

        public Stream GetAll(string dataServerName, int start, int limit, string filter)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = CONTENT_TYPE_APP_JSON;
            using (IRMSRestBaseDataServer service = SOLRITRABroker.CreateServer<IRMSRestBaseDataServer>("SOLRITRARestBaseDataServer"))
            {
                var frameResponse = service.GetAll(this.Context, dataServerName, start, limit, filter);

                string serializedResult = null;
                SetResponseHttpStatusCode(frameResponse);
                // GetAll alone asks for AlwaysAsArray, so a one-row result still serializes as a
                // JSON array. Clients can read the list the same way for zero, one or many rows.
                serializedResult = SOLRITRAJsonSerializer.Serialize(frameResponse, new SOLRITRAJsonSerializerSettings() { SingleRowHandling = SingleRowHandling.AlwaysAsArray, UseCustomConverters = true });

                return SOLRITRAFrameHtmlUtils.StringToStream(serializedResult);
            }
        }

        public Stream Update(Stream data, string dataServerName, string id)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = CONTENT_TYPE_APP_JSON;
            using (IRMSRestBaseDataServer service = SOLRITRABroker.CreateServer<IRMSRestBaseDataServer>("SOLRITRARestBaseDataServer"))
            {
                var frameResponse = service.Update(this.Context, SOLRITRAFrameHtmlUtils.StreamToString(data), dataServerName, id);

                string serializedResult = null;
                SetResponseHttpStatusCode(frameResponse);
                serializedResult = SOLRITRAJsonSerializer.Serialize(frameResponse, new SOLRITRAJsonSerializerSettings() { UseCustomConverters = true });

                return SOLRITRAFrameHtmlUtils.StringToStream(serializedResult);
            }
        }

        public Stream UpdatePartial(Stream data, string dataServerName, string id)
        {

            WebOperationContext.Current.OutgoingResponse.ContentType = CONTENT_TYPE_APP_JSON;
            using (IRMSRestBaseDataServer service = SOLRITRABroker.CreateServer<IRMSRestBaseDataServer>("SOLRITRARestBaseDataServer"))
            {
                // Same flow as Update; the base server gets the UpdatePartial call with the same
                // body, name and id.
                var frameResponse = service.UpdatePartial(this.Context, SOLRITRAFrameHtmlUtils.StreamToString(data), dataServerName, id);

                string serializedResult = null;
                SetResponseHttpStatusCode(frameResponse);
                serializedResult = SOLRITRAJsonSerializer.Serialize(frameResponse, new SOLRITRAJsonSerializerSettings() { UseCustomConverters = true });

                return SOLRITRAFrameHtmlUtils.StringToStream(serializedResult);
            }

        }

        /// <summary>
        /// Only raises the status, never lowers it. With no error message, WCF's default status
        /// stays in place.
        /// </summary>
        private void SetResponseHttpStatusCode(GARMEREL.Lib.Interfaces.RestService.SOLRITRAFrameHtmlResponse frameResponse)
        {
            // A message counts as an error only when its Type is exactly the lowercase "error".
            // For example, messages of types "warning" and "error" give 500, a lone "warning"
            // leaves the status untouched, and an empty list does too.
            if (frameResponse.Messages.Count > 0 && frameResponse.Messages.Any(m => m.Type == "error"))
                WebOperationContext.Current.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.InternalServerError;
        }
    }
}
