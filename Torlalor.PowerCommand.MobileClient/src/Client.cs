using System;
using System.Threading.Tasks;
using System.Net.Http.Headers;
using Torlalor.PowerCommand.MobileClient.Clients;
using Torlalor.PowerCommand.MobileClient.Models;
using Newtonsoft.Json;

namespace Torlalor.PowerCommand.MobileClient
{
    /// <summary>
    /// Provides settimgs for connecting to a PowerCommand API service.
    /// </summary>
    public class APIEnvironmentSettings
    {
        /// <summary>
        /// Authorities are built as this prefix, then the tenant, then "/" and a policy name.
        /// </summary>
        const string AADInstance = "https://login.microsoftonline.com/tfp/";

        /// <summary>
        /// Gets the Azure API Client id.
        /// </summary>
        public string ClientId { get; }

        /// <summary>
        /// Gets the Azure Tenant
        /// </summary>
        public string Tenant { get; }

        /// <summary>
        /// Gets the API Root URL
        /// </summary>
        public string ApiRoot { get; }

        /// <summary>
        /// Gets the AWS API Root URL
        /// </summary>
        public string AwsApiRoot { get; }

        /// <summary>
        /// Gets the API Policy name for default sign-in.
        /// </summary>
        public string SignInPolicyDefault => "B2C_1_Default";

        /// <summary>
        /// Gets the API Policy name for B2C subscriptions.
        /// </summary>
        public string SignInPolicyB2C => "B2C_1A_PowerCommand_combined_SignIn";

        /// <summary>
        /// Gets the API Policy name for Torlalor affiliated users.
        /// </summary>
        public string SignInPolicyCOLA => "B2C_1A_PowerCommandSignInTorlalor";

        /// <summary>
        /// Gets the API Policy for profile editting.
        /// </summary>
        public string ProfilePolicy => "B2C_1_Default_Edit";

        /// <summary>
        /// Gets the root skeleton of the API authority.
        /// </summary>
        public string RootAuthority => AADInstance + Tenant;

        /// <summary>
        /// Gets the API authority for default sign-in.
        /// </summary>
        public string AuthoritySignInDefault => FormatAuthority(this.SignInPolicyDefault);

        /// <summary>
        /// Gets the API authority for B2C subscriptions sign-ins.
        /// </summary>
        public string AuthoritySignInB2C => FormatAuthority(this.SignInPolicyB2C);

        /// <summary>
        /// Gets the API authority for Torlalor affiliated sign-ins.
        /// </summary>
        public string AuthoritySignInCOLA => FormatAuthority(this.SignInPolicyCOLA);

        /// <summary>
        /// Gets the API authority for user profile editting.
        /// </summary>
        public string AuthorityEditProfile => FormatAuthority(this.ProfilePolicy);

        /// <summary>
        /// Gets the API Scopes for authentiction.
        /// </summary>
        public string[] ApiScope => new string[] { "https://" + Tenant + "/mobileapi/readwrite" };

        /// <summary>
        /// Gets the redirect URLs for authentication.
        /// </summary>
        public string RedirectUrl => "msalREDIRECT_CLIENT_ID://auth";

        /// <summary>
        /// Gets the Torlalor Online Access sign-out URL.
        /// </summary>
        public string COLASignOutUrl { get; }

        /// <summary>
        /// Gets an API Authority based on format supplied.
        /// </summary>
        /// <param name="policy"></param>
        /// <returns></returns>
        public string FormatAuthority(string policy)
        {
            return RootAuthority + "/" + policy;
        }

        /// <summary>
        /// Constructs a new <see cref="APIEnvironmentSettings"/> instance from a predefined <see cref="APIEnvironment"/> object.
        /// </summary>
        /// <param name="environment"></param>
        public APIEnvironmentSettings(APIEnvironment environment)
        {
            // Each environment sets all five values. Any enum value not listed here throws, so a
            // new environment needs its own case.
            switch (environment)
            {
                case APIEnvironment.Local:
                    ClientId = "LOCAL_CLIENT_ID";
                    Tenant = "devtenant.example";
                    ApiRoot = "http://localhost:59229";
                    AwsApiRoot = "http://localhost:59229";
                    COLASignOutUrl = "https://access-dev.signin.example/RC_OnlineLogin/logout";
                    break;
                case APIEnvironment.QA:
                    ClientId = "QA_CLIENT_ID";
                    Tenant = "qatenant.example";
                    ApiRoot = "https://mobileapi-qa.cloudservice.example";
                    AwsApiRoot = "https://mobile-qa.aws.cloudservice.example";
                    COLASignOutUrl = "https://access-stg.signin.example/RC_OnlineLogin/logout";
                    break;
                // Dev shares the production client id, tenant and main API root. Only AwsApiRoot
                // differs from Production.
                case APIEnvironment.Dev:
                    ClientId = "PROD_CLIENT_ID";
                    Tenant = "tenant.example";
                    ApiRoot = "https://mobileapi.cloudservice.example";
                    AwsApiRoot = "https://mobile-dev.aws.cloudservice.example";
                    COLASignOutUrl = "https://access.signin.example/RC_OnlineLogin/logout";
                    break;
                case APIEnvironment.Production:
                    ClientId = "PROD_CLIENT_ID";
                    Tenant = "tenant.example";
                    ApiRoot = "https://mobileapi.cloudservice.example";
                    AwsApiRoot = "https://mobile-prod.aws.cloudservice.example";
                    COLASignOutUrl = "https://access.signin.example/RC_OnlineLogin/logout";
                    break;
                default:
                    throw new NotSupportedException(string.Format("Unrecognized environment type: {0}", environment));
            }
        }

        /// <summary>
        /// Constructs a custom <see cref="APIEnvironmentSettings"/> isntance from the provided parameters.
        /// </summary>
        /// <param name="rootUrl">The API root URL.</param>
        /// <param name="clientId">The Azure API client id.</param>
        /// <param name="tenant">The Azure API tenant.</param>
        /// <param name="colaSignOutUrl">The signout URL for Torlalor users logging in from Online Access.</param>
        public APIEnvironmentSettings(string rootUrl, string clientId, string tenant, string colaSignOutUrl)
        {
            // The custom settings use one root URL for both ApiRoot and AwsApiRoot.
            this.ClientId = clientId;
            this.Tenant = tenant;
            this.ApiRoot = rootUrl;
            this.AwsApiRoot = rootUrl;
            this.COLASignOutUrl = colaSignOutUrl;
        }
    }

    /// <summary>
    /// Provides methods for working with the Torlalor PowerCommand Cloud.
    /// </summary>
    public static class Client
    {
        /// <summary>
        /// This message is not used by any of the methods shown.
        /// </summary>
        private const string ENV_ERROR = "Environment cannot be null, please create using 'new Client.NewEnvironment()'";

        /// <summary>
        /// Returns a new instance of <see cref="APIEnvironment"/> for Torlalor PowerCommand Cloud applications.
        /// </summary>
        /// <param name="environment"></param>
        /// <returns></returns>
        public static APIEnvironmentSettings NewEnvironment(APIEnvironment environment)
        {
            return new APIEnvironmentSettings(environment);
        }

        /// <summary>
        /// Provides a means to check the status of the cloud API service.
        /// </summary>
        /// <param name="environment"></param>
        /// <returns></returns>
        public static async Task<ApplicationVersionModel> ServiceInfo(APIEnvironmentSettings environment)
        {
            // The service built here is never used or disposed. Only the ApplicationClient makes
            // the call.
            var service = new TorlalorPowerCommandMobileApiService(new Uri(environment.ApiRoot));
            // ServiceInfo talks to ApiRoot, while Open targets AwsApiRoot, so in the preset
            // environments these can be different hosts.
            using (var appc = new ApplicationClient(environment.ApiRoot))
            {
                // Any failure, whether network, HTTP status or parsing, is reported as Online =
                // false rather than thrown. Date and Version stay null.
                try
                {
                    return await appc.ApplicationStatusAsync();
                }
                catch
                {
                    return new ApplicationVersionModel()
                    {
                        Online = false
                    };
                }
            }
        }

        /// <summary>
        /// Obtains the API client service and initializes authorization.
        /// </summary>
        /// <param name="environment"></param>
        /// <param name="accessToken"></param>
        /// <returns></returns>
        public static TorlalorPowerCommandMobileApiService Open(APIEnvironmentSettings environment, string accessToken)
        {
            // A null token is rejected here. An empty string is not checked and is still sent as a
            // Bearer header.
            if (accessToken == null)
            {
                throw new ArgumentNullException(nameof(accessToken));
            }

            // The caller owns the returned service and is responsible for disposing it.
            var ret = new TorlalorPowerCommandMobileApiService(new Uri(environment.AwsApiRoot));
            ret.SetClientAuthentication(new AuthenticationHeaderValue("Bearer", accessToken));
            return ret;
        }
    }
}
