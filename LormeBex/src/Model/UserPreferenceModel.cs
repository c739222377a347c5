/*
 * SQLite row storing a named preference value with the Id of its unit set. PreferenceModel extends
 * it with the UnitSet object itself.
 */
using LormeBex.Helper.Enum;
using SQLite;

namespace LormeBex.Model
{
    public class UserPreferenceModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Name { get; set; }


        public int UnitSetId { get; set; }

        public decimal Value { get; set; }
    }

    public class PreferenceModel: UserPreferenceModel
    {
        public UnitSetModel UnitSet { get; set; }
    }
}
