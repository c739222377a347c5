using System.IO;
using LormeBex.Repository;
using SQLite;

[assembly: Xamarin.Forms.Dependency(typeof(LormeBex.Droid.DependencyService.SQLiteService))]

namespace LormeBex.Droid.DependencyService
{
    /// <summary>
    /// Android implementation of ISQLite: every repository opens the same database file in the
    /// app's data folder.
    /// </summary>
    public class SQLiteService : ISQLite
    {
        public SQLiteConnection GetConnection()
        {
            string path = Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, "LormeBex.db3");
            return new SQLiteConnection(path);
        }
    }
}
