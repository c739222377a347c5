using System;
using System.Net.Http.Headers;

namespace Torlalor.PowerCommand.MobileClient.Clients
{
    /// <summary>
    /// API consolidated webApi client proxy class
    /// <summary>
    public class WebApiClients
    {
        /// <summary>
        /// The header is kept so the SignalR hub can reuse the same token. The REST clients hold
        /// their own copies.
        /// </summary>
        private AuthenticationHeaderValue AuthHeader;

        /// <summary>
        /// Setter for authentication on API client service proxy
        /// </summary>
        /// <param name="auth"></param>
        /// <returns></returns>
        public void SetClientAuthentication(AuthenticationHeaderValue auth)
        {
            // The header is stored before being applied, so GetAuthentication matches what the
            // clients send.
            this.AuthHeader = auth;
            this.SetAuthentication(auth);
        }

        /// <summary>
        /// Getter for authentication on API client service proxy
        /// </summary>
        /// <returns></returns>
        public AuthenticationHeaderValue GetAuthentication()
        {
            return this.AuthHeader;
        }

        /// <summary>
        /// Access to the ApplicationClient Client proxy class
        /// <summary>
        public ApplicationClient Application { get; }

        /// <summary>
        /// Access to the AssetsClient Client proxy class
        /// <summary>
        public AssetsClient Assets { get; }

        /// <summary>
        /// Access to the EventsClient Client proxy class
        /// <summary>
        public EventsClient Events { get; }

        /// <summary>
        /// Access to the ProfileClient Client proxy class
        /// <summary>
        public ProfileClient Profile { get; }

        /// <summary>
        /// Access to the SitesClient Client proxy class
        /// <summary>
        public SitesClient Sites { get; }

        /// <summary>
        /// Construct a new WebApiClients instance
        /// </summary>
        public WebApiClients(Uri apiRootUri = null)
        {
            // Without a root, every client targets the local development address. The Uri's
            // AbsoluteUri keeps a trailing slash for bare hosts.
            var root = apiRootUri?.AbsoluteUri ?? "http://localhost:59229/";
            Application = new ApplicationClient(root);
            Assets = new AssetsClient(root);
            Events = new EventsClient(root);
            Profile = new ProfileClient(root);
            Sites = new SitesClient(root);
        }

        /// <summary>
        /// Set the authentication for all clients
        /// </summary>
        /// <param name="auth"></param>
        public void SetAuthentication(AuthenticationHeaderValue auth)
        {
            // A null auth clears the header on all clients.
            Application.HttpClient.DefaultRequestHeaders.Authorization = auth;
            Assets.HttpClient.DefaultRequestHeaders.Authorization = auth;
            Events.HttpClient.DefaultRequestHeaders.Authorization = auth;
            Profile.HttpClient.DefaultRequestHeaders.Authorization = auth;
            Sites.HttpClient.DefaultRequestHeaders.Authorization = auth;
        }

        /// <summary>
        /// Dispose and cleanup the resources
        /// <summary>
        /// <param name="disposing">Dispose resources</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each child client disposes its own HttpClient.
                Application.Dispose();
                Assets.Dispose();
                Events.Dispose();
                Profile.Dispose();
                Sites.Dispose();
            }
        }

        /// <summary>
        /// Dispose and cleanup the resources
        /// <summary>
        public void Dispose()
        {
            // WebApiClients has no IDisposable in its declaration, so using statements cannot be
            // used on it directly.
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destructor
        /// <summary>
        ~WebApiClients()
        {
            // Managed children are not touched during finalization, because they may already be
            // finalized.
            Dispose(false);
        }
    }
}
