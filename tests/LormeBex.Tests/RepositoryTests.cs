/*
 * Checks that a new preference store holds exactly one row, and that an updated language is read
 * back by a second store built separately.
 */
using System.Linq;
using LormeBex.Droid;
using LormeBex.Repository;
using Xamarin.Forms;
using Xunit;

namespace LormeBex.Tests
{
    public class RepositoryTests
    {
        public RepositoryTests() => Forms.Init(new MainActivity(), null);

        [Fact]
        public void PreferencesAreSeededOnceThenSavedAndReadBackThroughSqlite()
        {
            var preferences = new UserPreferenceDataBase();
            var row = preferences.Get().Single();
            row.LanguagePreference = "en";
            preferences.Update(row);

            // A second instance shows the value came back from storage and was not just kept on
            // the first object.
            var reopened = new UserPreferenceDataBase().Get().Single();

            Assert.Equal(row.Id, reopened.Id);
            Assert.Equal("en", reopened.LanguagePreference);
        }
    }
}
