/*
 * Contract that returns an SQLiteConnection.
 */
using SQLite;

namespace LormeBex.Repository
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
