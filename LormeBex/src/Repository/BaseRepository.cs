using System.Collections.Generic;
using SQLite;

namespace LormeBex.Repository
{
    /// <summary>
    /// Base of the local repositories: each subclass opens the connection from the platform's
    /// ISQLite and creates its table.
    /// </summary>
    public abstract class BaseRepository<T> where T : new()
    {
        protected SQLiteConnection database;
        protected object locker = new object();

        public abstract IEnumerable<T> Get();

        public T Get(int id)
        {
            lock (locker)
            {
                return database.Find<T>(id);
            }
        }

        public int Save(T item)
        {
            lock (locker)
            {
                return database.Insert(item);
            }
        }

        public int Update(T item)
        {
            lock (locker)
            {
                return database.Update(item);
            }
        }
    }
}
