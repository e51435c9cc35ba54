/*
 * Base class that lets derived services report handled exceptions and HTTP request traces through
 * an injected IExternalLoggingService, passing the arguments straight through.
 */
using System;
using System.Collections.Generic;
using System.Net;
using PriroNia.Common.Interfaces;

namespace PriroNia.Common.Services
{
	public class BaseService
	{
        IExternalLoggingService externalLoggingService;
        public BaseService(IExternalLoggingService externalLoggingService)
        {
            this.externalLoggingService = externalLoggingService;
        }
		/// <summary>
		/// Virtual so derived services can change how exceptions are reported; the base passes null
		/// as the second argument.
		/// </summary>
		protected virtual void RecordHandleException(Exception ex)
		{
            externalLoggingService.RecordHandledException(ex, null);
		}

		/// <summary>
		/// Start and end times default to 0 when a caller doesn't measure them.
		/// </summary>
		protected void TraceHttpRequest(string url, string httpMethod, Dictionary<string, IEnumerable<string>> requestHeaders, HttpStatusCode statusCode, int bytesSent, int bytesReceived, string responseData, Dictionary<string, string> additionalParameters, long startTimeMs = 0, long endTimeMs = 0)
		{
                externalLoggingService.TraceHttpRequest(url, httpMethod, requestHeaders, statusCode,
                        bytesSent, bytesReceived, responseData, additionalParameters, startTimeMs, endTimeMs);
		}

	}
}
