/*
 * Builds the HTTP responses for the REST API server's operations. Each helper sets a status code
 * and passes it to HTTPResponse. HTTPResponse reads the current WCF outgoing response and sets the
 * status and Location and, when asked, suppresses the body. It then adds the content type, date
 * and security headers and returns the result as UTF-8 text in a memory stream.
 */
using System;
using System.IO;
using System.Net;
using System.ServiceModel.Web;
using System.Text;
using Newtonsoft.Json;

namespace GARMEREL.Lib.Server
{
  [SOLRITRAServerInfo("SOLRITRARestApiServer", "A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;S;T;U;V;W;X;Y;Z;0")]
  public class SOLRITRARestApiServer : SOLRITRAServer, IRMSServerAutoRegister, IRMSServer
  {

    protected internal void SetContentType(ref OutgoingWebResponseContext context)
    {
      context.ContentType = "application/json; charset=utf-8";
    }

    protected internal void SetDate(ref OutgoingWebResponseContext context)
    {
      // The "r" format gives the current UTC time as an RFC 1123 date string.
      context.Headers.Add(HttpResponseHeader.Date, DateTime.UtcNow.ToString("r"));
    }

    protected internal void SetContentTypeOptions(ref OutgoingWebResponseContext context)
    {
      context.Headers.Add("X-Content-Type-Options", "nosniff");
    }

    protected internal void SetXSSProtection(ref OutgoingWebResponseContext context)
    {
      context.Headers.Add("X-XSS-Protection", "1;mode=block");
    }

    protected internal void SetXFrameOptions(ref OutgoingWebResponseContext context)
    {
      context.Headers.Add("X-Frame-Options", "deny");
    }

    protected internal Stream HTTPResponse<T>(HttpStatusCode statusCode, T result)
    {
      // All flags are off and no URIs are passed, so only the status, headers and body are set.
      return HTTPResponse(statusCode, result, false, null, false, null, false);
    }

    protected internal Stream HTTPResponse<T>(HttpStatusCode statusCode, T result, bool supress = false, Uri creationUri = null, bool created = false, Uri existingUri = null, bool seeOther = false)
    {
      // This needs an active WCF web operation, because WebOperationContext.Current supplies the
      // response that is changed.
      OutgoingWebResponseContext context = WebOperationContext.Current.OutgoingResponse;

      context.StatusCode = statusCode;
      // The result is serialized into the stream even when the body is suppressed.
      if (supress) context.SuppressEntityBody = true;

      // When created is true, creationUri must not be null or ToString throws. If created and
      // seeOther are both set, seeOther's Location wins because it is assigned last.
      if (created)
        context.Location = creationUri.ToString();

      if (seeOther)
        context.Location = existingUri.ToString();

      //Headers
      SetContentType(ref context);
      SetDate(ref context);
      SetContentTypeOptions(ref context);
      SetXSSProtection(ref context);
      SetXFrameOptions(ref context);

      return new MemoryStream(Encoding.UTF8.GetBytes(SerializeContent(result)));
    }

    public Stream Created<T>(T result, Uri creationUri)
    {
      return HTTPResponse(HttpStatusCode.Created, result, false, creationUri, true);
    }

    public Stream OK<T>(T result)
    {
      return HTTPResponse(HttpStatusCode.OK, result);
    }

    public Stream NoContent()
    {
      // The empty entity only fills the result argument, since the body is suppressed.
      return HTTPResponse(HttpStatusCode.NoContent, new SOLRITRARestApiEmptyEntity(), true);
    }

    public Stream SeeOther(Uri existingUri)
    {
      // The caller is redirected to existingUri through the Location header, with no body.
      return HTTPResponse(HttpStatusCode.SeeOther, new SOLRITRARestApiEmptyEntity(), true, null, false, existingUri, true);
    }

    public Stream NotFound()
    {
      return HTTPResponse(HttpStatusCode.NotFound, new SOLRITRARestApiEmptyEntity(), true);
    }

    public Stream NotFound<T>(T result)
    {
      return HTTPResponse(HttpStatusCode.NotFound, result);
    }

    public Stream BadRequest<T>(T result)
    {
      return HTTPResponse(HttpStatusCode.BadRequest, result);
    }

    public Stream InternalServerError<T>(T result)
    {
      return HTTPResponse(HttpStatusCode.InternalServerError, result);
    }

    [Obsolete("Utilizar métodos helper para os status code desejados (Created, OK, NotFound, BadRequest, InternalServerError)")]
    public Stream GetApiResult<T>(T result, HttpStatusCode statusCode)
    {
      // Same as HTTPResponse with default flags, so the status code can be any value.
      return HTTPResponse(statusCode, result);
    }

    [Obsolete("Utilizar métodos helper para os status code desejados (OK, NotFound, BadRequest, InternalServerError)")]
    public Stream GetApiError<T>(T result, HttpStatusCode statusCode)
    {
      return HTTPResponse(statusCode, result);
    }

    private string SerializeContent(object contentObject)
    {
      // A string passes through unchanged and is not JSON-quoted. For example, OK("abc") sends
      // abc, while any other object goes through Json.NET. The result must not be null, because
      // GetType is called on it.
      if (contentObject.GetType() == typeof(string))
        return contentObject as string;
      return JsonConvert.SerializeObject(contentObject);
    }
  }
}
