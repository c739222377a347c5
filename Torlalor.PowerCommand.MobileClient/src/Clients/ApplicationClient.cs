/*
 * Wraps the mobile Application endpoints. Each method builds a path relative to the HttpClient
 * BaseAddress set in ClientBase and sends a GET. EnsureSuccessAsync turns any non-success status
 * into a WebApiProxyResponseException carrying the response body. ReadAsAsync then deserializes
 * the JSON body.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Torlalor.PowerCommand.MobileClient.Models;

namespace Torlalor.PowerCommand.MobileClient.Clients
{
    /// <summary>
    /// Proxy class for the application endpoint service
    /// <summary>
    public class ApplicationClient : ClientBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ApplicationClient(string apiRoot = "http://localhost:59229/") : base(apiRoot)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ApplicationClient(HttpMessageHandler handler, bool disposeHandler = true, string apiRoot = "http://localhost:59229/") : base(handler, disposeHandler, apiRoot)
        {
        }

        /// <summary>
        /// Get Task Terms And Conditions Task
        /// </summary>
        public virtual async Task<string> GetTermsAndConditionsAsync(LanguagePreferenceType lang)
        {
            // The enum is cast to int, so the query carries the numeric value rather than the
            // member name.
            var path = $"api/dashboard/v1/mobile/Application/TermsAndConditions?lang={EncodeParam((int)lang)}";
            var result = await this.HttpClient.GetAsync(path);
            await EnsureSuccessAsync(result);
            return await result.Content.ReadAsAsync<string>();
        }

        /// <summary>
        /// Get Task Privacy Policy Task
        /// </summary>
        public virtual async Task<string> GetPrivacyPolicyAsync(LanguagePreferenceType lang)
        {
            var path = $"api/dashboard/v1/mobile/Application/PrivacyPolicy?lang={EncodeParam((int)lang)}";
            var result = await this.HttpClient.GetAsync(path);
            await EnsureSuccessAsync(result);
            return await result.Content.ReadAsAsync<string>();
        }

        /// <summary>
        /// Get Task Black List Versions Task
        /// </summary>
        public virtual async Task<string> GetBlackListVersionsAsync(MobileAppKind kind)
        {
            // Unlike lang above, kind is not cast, so EncodeParam's ToString puts the enum member
            // name in the query.
            var path = $"api/dashboard/v1/mobile/Application/BlackListVersions?kind={EncodeParam(kind)}";
            var result = await this.HttpClient.GetAsync(path);
            await EnsureSuccessAsync(result);
            return await result.Content.ReadAsAsync<string>();
        }

        /// <summary>
        /// Get Task Application Status Task
        /// </summary>
        public virtual async Task<ApplicationVersionModel> ApplicationStatusAsync()
        {
            // Client.ServiceInfo calls this and turns any exception, including the one from
            // EnsureSuccessAsync, into a model with Online set to false.
            var path = "api/dashboard/v1/mobile/Application";
            var result = await this.HttpClient.GetAsync(path);
            await EnsureSuccessAsync(result);
            return await result.Content.ReadAsAsync<ApplicationVersionModel>();
        }
    }
}
