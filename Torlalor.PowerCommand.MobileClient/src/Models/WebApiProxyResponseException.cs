using System;
using System.Net;

namespace Torlalor.PowerCommand.MobileClient.Models
{
    /// <summary>
    /// Error for failed proxy request to WebAPI instance.
    /// </summary>
    public class WebApiProxyResponseException : Exception
    {
        /// <summary>
        /// Gets the HTTP status code of the response was not successful.
        /// </summary>
        public HttpStatusCode StatusCode { get; }

        /// <summary>
        /// Gets the HTTP content result.
        /// </summary>
        public string Content { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="WebApiProxyResponseException"/> class.
        /// </summary>
        /// <param name="statusCode">HTTP status code.</param>
        /// <param name="content">HTTP response content.</param>
        public WebApiProxyResponseException(HttpStatusCode statusCode, string content) : base($"A {statusCode} ({(int)statusCode} http exception occurred. See content for response body.")
        {
            // The content is the raw response body, read as a string before this exception is
            // thrown.
            StatusCode = statusCode;
            Content = content;
        }
    }
}
