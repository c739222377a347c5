/*
 * Keeps app-wide boolean settings in a SQLite table, each keyed by a PropertyEnum value. The
 * constructor opens the connection and creates the table. It then seeds default rows through
 * LoadData only if the table has no rows, so the defaults are written only against an empty table.
 * Lookups go by enum key or by row Id and return null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using SQLite;
using System.Collections;

namespace LormeBex.Repository
{
    public class PropertiesDatabase : BaseRepository<PropertiesModel>
    {
        #region Constructors

        public PropertiesDatabase()
        {
            try
            {
                database = DependencyService.Get<ISQLite>().GetConnection();
                database.CreateTable<PropertiesModel>();
            }
            catch (Exception)
            {
                // ignored
            }

            // Checks whether if database is empty or not. If empty, intial loading is done
            if (!Get().Any())
            {
                // Seeding must follow table creation, because Get queries the PropertiesModel
                // table.
                LoadData();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Initial Load
        /// </summary>
        public void LoadData()
        {
            // LoadData is public and does no existence check, so calling it on a filled table adds
            // a second row per property.
            Save(new PropertiesModel() { Property = PropertyEnum.IsWelcomePageVisible, Value = true, Description = "Shows the Welcome page which will be disabled forever if use opts for it" });

            Save(new PropertiesModel() { Property = PropertyEnum.IsMarkAsViewedCoachMarkPageVisible, Value = true, Description = "Shows the Mark as Viewed Coach Mark page which will be disabled till next logout if use opts for it" });

            Save(new PropertiesModel() { Property = PropertyEnum.IsCommandCoachMarkPageVisible, Value = true, Description = "Shows the Command Coach Mark page which will be disabled till next logout if use opts for it" });

            Save(new PropertiesModel() { Property = PropertyEnum.IsMetricUnitFamilySelected, Value = false, Description = "Unit family can be set by user" });                    
        }

        public override IEnumerable<PropertiesModel> Get()
        {
            lock (locker)
            {
                return database.Table<PropertiesModel>().ToList();
            }
        }

        /// <summary>
        /// Get Properties Model from DB with given property
        /// </summary>
        public PropertiesModel Get(PropertyEnum property)
        {
            // If a property has several rows, only the first one returned is used; the result is
            // null when none exist.
            return database.Table<PropertiesModel>().Where(x => x.Property == property).FirstOrDefault();
        }

        /// <summary>
        /// Get Properties Model from DB with given id
        /// </summary>
        public PropertiesModel Get(int id)
        {
            return database.Table<PropertiesModel>().Where(x => x.Id == id).FirstOrDefault();
        }

        #endregion
    }
}
