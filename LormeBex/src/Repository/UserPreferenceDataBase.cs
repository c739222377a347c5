using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using LormeBex.Model;
using LormeBex.Helper.Enum;

namespace LormeBex.Repository
{
    /// <summary>
    /// Holds the user's unit system choice in a single seeded row.
    /// </summary>
    public class UserPreferenceDataBase : BaseRepository<UserPreferencesModel>
    {
        #region Constructors

        public UserPreferenceDataBase()
        {
            try
            {
                database = DependencyService.Get<ISQLite>().GetConnection();
                database.CreateTable<UserPreferencesModel>();                     
            }
            catch (Exception)
            {
                // ignored
            }

            // Checks whether if database is empty or not. If empty, intial loading is done
            if (!Get().Any())
            {
                // Seeding runs only on an empty table, so a saved choice is kept across restarts.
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
            // Imperial is the starting unit system.
            Save(new UserPreferencesModel { UnitType = UnitType.Imperial });
        }

        public override IEnumerable<UserPreferencesModel> Get()
        {
            lock (locker)
            {
                return (database.Table<UserPreferencesModel>()).ToList();
            }
        }

        /// <summary>
        /// Get User Preferences Model from DB with given id
        /// </summary>
        public UserPreferencesModel Get(int id)
        {
            // Returns null when no row has this id.
            return (database.Table<UserPreferencesModel>()).Where(x => x.Id == id).FirstOrDefault();
        }
        #endregion
    }
}
