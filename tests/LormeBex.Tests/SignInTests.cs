using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using SignInStandIn;
using Torlalor.PowerCommand.MobileClient;
using Xunit;

namespace LormeBex.Tests
{
    public class SignInTests
    {
        readonly APIEnvironmentSettings env = Client.NewEnvironment(APIEnvironment.Local);

        // App.GetUserByPolicy's lookup: the first identifier segment, decoded, ends with the lower-cased policy.
        static IUser ByPolicy(PublicClientApplication app, string policy) =>
            app.Users.FirstOrDefault(u => Encoding.UTF8.GetString(Tokens.FromBase64Url(u.Identifier.Split('.')[0])).EndsWith(policy.ToLower()));

        [Fact]
        public async Task SignedInUserSignsInSilentlyOnNextStartUntilRemoved()
        {
            SignInScreen.AskEmail = authority => Task.FromResult("Ann@Example.com");
            var first = new PublicClientApplication(env.ClientId, env.AuthoritySignInB2C);
            foreach (var left in first.Users)
                first.Remove(left); // users an earlier test left signed in on this phone
            await first.AcquireTokenAsync(env.ApiScope, ByPolicy(first, env.SignInPolicyB2C), new UIParent());

            var next = new PublicClientApplication(env.ClientId, env.AuthoritySignInB2C);
            var user = ByPolicy(next, env.SignInPolicyB2C);
            var silent = await next.AcquireTokenSilentAsync(env.ApiScope, user, env.AuthoritySignInB2C, false);
            Assert.Equal("ann@example.com", Tokens.Validate(silent.AccessToken));
            Assert.Null(ByPolicy(next, env.SignInPolicyCOLA));

            next.Remove(user);
            await Assert.ThrowsAsync<MsalServiceException>(() => next.AcquireTokenSilentAsync(env.ApiScope, ByPolicy(next, env.SignInPolicyB2C), env.AuthoritySignInB2C, false));
        }

        [Fact]
        public async Task EmptyAnswerCancelsSignIn()
        {
            SignInScreen.AskEmail = authority => Task.FromResult("");
            var app = new PublicClientApplication(env.ClientId, env.AuthoritySignInCOLA);
            await Assert.ThrowsAsync<MsalServiceException>(() => app.AcquireTokenAsync(env.ApiScope, null, new UIParent()));
        }
    }
}
