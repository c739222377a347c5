/*
 * With the language set to French, resource lookups for app, generator-set and asset keys return
 * text, and an unknown sensor key returns null.
 */
using LormeBex.Helper.Common;
using Xunit;

namespace LormeBex.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void LookupsReturnTheTextOfTheUsersLanguageOrTheNeutralOne()
        {
            App.LanguagePreference = "fr";
            try
            {
                Assert.Equal("LoginPage SignIn", GetResourceData.GetResourceValueFromAppData("LoginPage_SignIn"));
                Assert.Equal("gensetstatus Cooldown", GetResourceData.GetResourceValueFromGenSetData("gensetstatus_Cooldown"));
                Assert.Equal("NotAvailable", GetResourceData.GetResourceValueFromAssetsData("NotAvailable"));
                Assert.Null(GetResourceData.GetResourceValueFromSensorData("NoSuchKey"));
            }
            finally
            {
                // App.LanguagePreference is static, so finally restores English even when an
                // assertion throws and later tests still start in English.
                App.LanguagePreference = "en";
            }
        }
    }
}
