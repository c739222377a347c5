/*
 * Stores and reads logged exception records in a local SQLite table whose connection comes from
 * the Xamarin.Forms dependency service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace LormeBex.Repository
{
    public class ExceptionDatabase : BaseRepository<ExceptionModel>
    {
        # region Constructors

        public ExceptionDatabase()
        {
            try
            {
                // Failures opening the connection or creating the table are swallowed, so
                // construction still completes.
                database = DependencyService.Get<ISQLite>().GetConnection();
                database.CreateTable<ExceptionModel>();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        # endregion

        # region Methods

        public override IEnumerable<ExceptionModel> Get()
        {
            lock (locker)
            {
                return (database.Table<ExceptionModel>()).ToList();
            }
        }

        public IEnumerable<ExceptionModel> Get(DateTime from, DateTime to)
        {
            // Both bounds are inclusive, and the query is returned without ToList, so rows are
            // read only when the caller enumerates it.
            return database.Table<ExceptionModel>().Where(x => x.TimeStamp >= from && x.TimeStamp <= to);
        }

        # endregion
    }
}
