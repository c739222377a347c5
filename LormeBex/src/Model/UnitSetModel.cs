/*
 * SQLite table row for one unit: an auto-increment Id, family, type, name, symbol, default value
 * and conversion function.
 */
using System;
using LormeBex.Helper.Enum;
using SQLite;

namespace LormeBex.Model
{
    public class UnitSetModel : IEquatable<UnitSetModel>
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public UnitFamily Family { get; set; }

        public UnitType UType { get; set; }

        public UnitName Name { get; set; }

        public string Symbol { get; set; }

        public decimal DefaultValue { get; set; }

        public UnitFunction Function { get; set; }

        /// <summary>
        /// Equality compares only Id, so two rows with the same Id are equal even when other fields
        /// differ, and null gives false. Object.Equals and GetHashCode are not overridden here.
        /// </summary>
        public bool Equals(UnitSetModel model)
        {
            if (model == null)
                return false;

            return Id == model.Id;
        }
    }
}
