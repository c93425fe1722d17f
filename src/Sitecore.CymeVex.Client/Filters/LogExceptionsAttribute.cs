/*
 * Exception filter that logs an unhandled action exception at error level and replaces the
 * response with an HttpError built from that exception. Komfo provider exceptions keep their own
 * HTTP status and add a KomfoStatusCode entry; every other exception becomes a 500.
 */
namespace Sitecore.CymeVex.Client.Filters
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Web.Http;
    using System.Web.Http.Filters;

    using KomfoSharp.Provider;

    using Sitecore.CymeVex.Infrastructure;
    using Sitecore.CymeVex.Infrastructure.Logging;

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class LogExceptionsAttribute : ExceptionFilterAttribute
    {
        public override void OnException(HttpActionExecutedContext actionExecutedContext)
        {
            ExecutingContext.Current.Log.LogMessage(actionExecutedContext.Exception.Message, LogLevel.Error, this, actionExecutedContext.Exception);
            // Passing true copies the exception details into the error, and the top-level stack
            // trace entry is then removed before the response is built.
            var httpError = new HttpError(actionExecutedContext.Exception, true);
            if (httpError.ContainsKey("StackTrace"))
            {
                httpError.Remove("StackTrace");
            }
            var httpStatusCode = HttpStatusCode.InternalServerError;
            var komfoProviderException = actionExecutedContext.Exception as KomfoProviderException;
            if (komfoProviderException != null)
            {
                httpError["KomfoStatusCode"] = komfoProviderException.KomfoStatusCode;
                httpStatusCode = komfoProviderException.HttpStatusCode;
            }
            actionExecutedContext.Response = actionExecutedContext.Request.CreateErrorResponse(httpStatusCode, httpError);
        }
    }
}
