/*
 * SQLite row with the chosen UnitType, a language preference string and two language flags.
 */
using LormeBex.Helper.Enum;
using SQLite;

namespace LormeBex.Model
{
    public class UserPreferencesModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public UnitType UnitType { get; set; }

        public string LanguagePreference { get; set; }

        public bool IsNormalLanguageSet { get; set; }

        public bool IsColaLanguageSet { get; set; }
    }
}
