/*
 * Holds a catalogue of measurement units in a SQLite table, seeded on first construction with a
 * pair of entries per unit family. Each pair has an Imperial entry whose function is AsIs and a
 * Metric entry naming a conversion function, so a reading can be shown in either system.
 * UserPreferenceRepository picks the Imperial entry of each family from this list, so these rows
 * must exist before that repository is built.
 */
using LormeBex.Helper.Enum;
using LormeBex.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace LormeBex.Repository
{
    public class UnitSetDatabase : BaseRepository<UnitSetModel>
    {
        # region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public UnitSetDatabase()
        {
            try
            {
                database = DependencyService.Get<ISQLite>().GetConnection();
                database.CreateTable<UnitSetModel>();
            }
            catch (Exception)
            {
            }
            // Checks whether if database is empty or not. If empty, intial loading is done
            if (!Get().Any())
            {
                // Seeding happens only when the table is empty, so the eight defaults are written
                // once.
                LoadData();
            }
        }

        # endregion

        # region Methods

        /// <summary>
        /// Get UnitSetModel from DB with given Id
        /// </summary>
        public UnitSetModel Get(int id)
        {
            // Returns null when no row has this Id.
            return (database.Table<UnitSetModel>()).FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Initial Load
        /// </summary>
        private void LoadData()
        {
            // Within each family the Imperial entry comes before the Metric one, and every entry
            // starts with DefaultValue 10.
            Save(new UnitSetModel { Family = UnitFamily.Pressure, Function = UnitFunction.AsIs, Name = UnitName.psi, Symbol = "psi", UType = UnitType.Imperial, DefaultValue = 10 });
            Save(new UnitSetModel { Family = UnitFamily.Pressure, Function = UnitFunction.psi2killoPascal, Name = UnitName.kPa, Symbol = "kPa", UType = UnitType.Metric, DefaultValue = 10 });
            Save(new UnitSetModel { Family = UnitFamily.Temperature, Function = UnitFunction.AsIs, Name = UnitName.F, Symbol = "◦F", UType = UnitType.Imperial, DefaultValue = 10 });
            Save(new UnitSetModel { Family = UnitFamily.Temperature, Function = UnitFunction.DegF2DegC, Name = UnitName.DC, Symbol = "◦C", UType = UnitType.Metric, DefaultValue = 10 });
            Save(new UnitSetModel { Family = UnitFamily.FuelRate, Function = UnitFunction.AsIs, Name = UnitName.Gph, Symbol = "GPH", UType = UnitType.Imperial, DefaultValue = 10 });
            Save(new UnitSetModel { Family = UnitFamily.FuelRate, Function = UnitFunction.GallonPH2LitrePH, Name = UnitName.Lph, Symbol = "LPH", UType = UnitType.Metric, DefaultValue = 10 });
            Save(new UnitSetModel { Family = UnitFamily.Liquid, Function = UnitFunction.AsIs, Name = UnitName.Gln, Symbol = "Gln", UType = UnitType.Imperial, DefaultValue = 10 });
            Save(new UnitSetModel { Family = UnitFamily.Liquid, Function = UnitFunction.Gallon2Littre, Name = UnitName.Ltr, Symbol = "Ltr", UType = UnitType.Metric, DefaultValue = 10 });
        }

        # endregion

        public override IEnumerable<UnitSetModel> Get()
        {
            lock (locker)
            {
                // ToList runs the query while the lock is held and returns a new list, so callers
                // can filter it in memory.
                return (database.Table<UnitSetModel>()).ToList();
            }
        }

    }

}
