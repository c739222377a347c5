using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torlalor.PowerCommand.MobileClient.Models;

namespace Torlalor.PowerCommand.MobileClient.Clients
{
    /// <summary>
    /// Base HTTP Client Base class
    /// </summary>
    public abstract class ClientBase : IDisposable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        protected ClientBase(string apiRoot)
        {
            // apiRoot must be an absolute URI. Relative paths resolve against it, so a root
            // without a trailing slash drops its last segment.
            this.HttpClient = new HttpClient { BaseAddress = new Uri(apiRoot) };
        }

        /// <summary>
        /// Constructor
        /// </summary>
        protected ClientBase(HttpMessageHandler handler, bool disposeHandler = true, string apiRoot = null)
        {
            // A null apiRoot makes the Uri constructor throw.
            this.HttpClient = new HttpClient(handler, disposeHandler) { BaseAddress = new Uri(apiRoot) };
        }

        /// <summary>
        /// Exposes the HttpClient instance used to make calls.
        /// </summary>
        public HttpClient HttpClient { get; }

        /// <summary>
        /// Ensure http sucess code
        /// </summary>
        public virtual async Task EnsureSuccessAsync(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                // The body is read before throwing, so error details reach the caller.
                var content = await response.Content.ReadAsStringAsync();
                throw new WebApiProxyResponseException(response.StatusCode, content);
            }
        }

        /// <summary>
        /// Encodes parameters for a safe HTTP request by escaping characters that could be interpretted as html.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        protected string EncodeParam<T>(T value)
        {
            // A null value becomes an empty string. Enums are sent by name through ToString.
            return value == null ? string.Empty : WebUtility.UrlEncode(value.ToString());
        }

        /// <summary>
        /// Encodes parameters for a safe HTTP request by escaping characters that could be interpretted as html.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected string EncodeParam(DateTime value)
        {
            // The "s" format has no offset or zone. Example: 2020-01-05T06:00:00.
            return WebUtility.UrlEncode(value.ToString("s"));
        }

        /// <summary>
        /// Encodes parameters for a safe HTTP request by escaping characters that could be interpretted as html.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        protected string EncodeParam(DateTimeOffset value)
        {
            // The offset is dropped, so the server sees only the local clock time.
            return WebUtility.UrlEncode(value.ToString("s"));
        }

        /// <summary>
        /// Dispose our HttpClient instance
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && this.HttpClient != null)
            {
                this.HttpClient.Dispose();
            }
        }

        /// <summary>
        /// Dispose the HttpClient instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~ClientBase()
        {
            this.Dispose(false);
        }
    }
}
