/*
 * One stored setting: an enum key, a description and an on/off Value, with a SQLite-assigned Id.
 */
using SQLite;

namespace LormeBex.Repository
{
    public class PropertiesModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get;set;}

        public PropertyEnum Property { get; set; }

        public string Description { get; set; }

        public bool Value { get; set; }
    }
}
