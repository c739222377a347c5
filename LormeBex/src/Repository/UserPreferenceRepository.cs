/*
 * Stores per-reading unit preferences, linking each named reading to a row of the unit set table
 * by UnitSetId. On first construction with an empty table it seeds five readings, each pointing at
 * the Imperial unit of its family. That seeding requires App.UnitSetDatabase to be built and
 * seeded first. Get(int) and Get() then serve lookups by Id or the full list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using LormeBex.Model;
using LormeBex.Helper.Enum;

namespace LormeBex.Repository
{
    public class UserPreferenceRepository : BaseRepository<UserPreferenceModel>
    {
        # region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public UserPreferenceRepository()
        {
            try
            {
                database = DependencyService.Get<ISQLite>().GetConnection();
                database.CreateTable<UserPreferenceModel>();
            }
            catch (Exception)
            {
            }
            // Checks whether if database is empty or not. If empty, intial loading is done
            if (!Get().Any())
            {
                // If the unit set table lacks an Imperial row for a needed family, First() throws
                // inside LoadData and construction fails.
                LoadData();
            }
        }

        # endregion

        # region Methods

        /// <summary>
        /// Get UserPreferenceModel from DB with given Id
        /// </summary>
        public UserPreferenceModel Get(int id)
        {
            // Null when no preference has this Id.
            return (database.Table<UserPreferenceModel>()).Where(x => x.Id == id).FirstOrDefault();
        }

        /// <summary>
        /// Initial Load
        /// </summary>
        private void LoadData()
        {
            // Example: the Pressure filter keeps psi and kPa, the Imperial filter leaves psi, and
            // its Id is stored; each line re-reads the full unit list.
            UserPreferenceModel oilPressure = new UserPreferenceModel() { Name = "Oil Pressure", UnitSetId = App.UnitSetDatabase.Get().Where(x => x.Family == UnitFamily.Pressure).Where(x => x.UType == UnitType.Imperial).First().Id };
            Save(oilPressure);

            // Coolant and oil temperature both resolve to the same Imperial temperature row, so
            // they share a UnitSetId.
            UserPreferenceModel coolantTemperature = new UserPreferenceModel() { Name = "Coolant Temperature", UnitSetId = App.UnitSetDatabase.Get().Where(x => x.Family == UnitFamily.Temperature).Where(x => x.UType == UnitType.Imperial).First().Id };
            Save(coolantTemperature);

            UserPreferenceModel oilTemperature = new UserPreferenceModel() { Name = "Oil Temperature", UnitSetId = App.UnitSetDatabase.Get().Where(x => x.Family == UnitFamily.Temperature).Where(x => x.UType == UnitType.Imperial).First().Id };
            Save(oilTemperature);

            UserPreferenceModel fuelRate = new UserPreferenceModel() { Name = "Fuel Rate", UnitSetId = App.UnitSetDatabase.Get().Where(x => x.Family == UnitFamily.FuelRate).Where(x => x.UType == UnitType.Imperial).First().Id };
            Save(fuelRate);

            UserPreferenceModel fuelLevel = new UserPreferenceModel() { Name = "Fuel Level", UnitSetId = App.UnitSetDatabase.Get().Where(x => x.Family == UnitFamily.Liquid).Where(x => x.UType == UnitType.Imperial).First().Id };
            Save(fuelLevel);                     
        }

        public override IEnumerable<UserPreferenceModel> Get()
        {
            lock (locker)
            {
                return (database.Table<UserPreferenceModel>()).ToList();
            }
        }

        # endregion
    }
}
