/*
 * Holds one bindable value together with its unit and keeps it in step with unit changes received
 * through the MVVM Light default Messenger. Every constructor registers the instance for
 * ChangeUnitModel messages. The unit-based constructors also copy the starting unit set's Id,
 * family, default value and symbol. When a message arrives for the same family but a different
 * unit set, OnUnitSetChanged passes the current Value to UnitConverter.Convert. If a unit set
 * comes back, it takes that set's name, converted value, symbol and Id.
 */
using LormeBex.Helper.Enum;
using LormeBex.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Linq;
using System.Text;

namespace LormeBex.Helper.UnitConvertor
{
    public class UnitParameter: ViewModelBase
    {
        /// <summary>
        /// This is a public field, not a property, so assigning it raises no PropertyChanged. It is
        /// the Id compared against each incoming NewUnitSet.
        /// </summary>
        public int UnitSetId;

        UnitFamily _family;
        public UnitFamily Family
        {
            get { return _family; }
            set { Set(ref _family, value); }
        }

        string _symbol;
        public string Symbol
        {
            get { return _symbol; }
            set { Set(ref _symbol, value); }
        }

        decimal _value;
        public decimal Value
        {
            get { return _value; }
            set { Set(ref _value, value); }
        }

        string _name;
        public string Name
        {
            get { return _name; }
            set { Set(ref _name, value); }
        }

        /// <summary>
        /// Leaves UnitSetId at 0 and Family at its default, so messages for that family go on to
        /// conversion unless the new unit set's Id is also 0.
        /// </summary>
        public UnitParameter()
        {
            Messenger.Default.Register<ChangeUnitModel>(this, OnUnitSetChanged);
        }

        public UnitParameter(UnitName unitName)
        {
            // FirstOrDefault gives null when no row has this name, and SetValue then leaves every
            // property at its default.
            var currentUnit = App.UnitSetDatabase.Get().Where(x => x.Name == unitName).FirstOrDefault();
            SetValue(currentUnit);
        }

        public UnitParameter(UnitSetModel currentUnit)
        {
            SetValue(currentUnit);
        }

        
        void SetValue(UnitSetModel currentUnit)
        {
            // Registration happens before the null check, so an instance built from a missing unit
            // set still listens for changes.
            Messenger.Default.Register<ChangeUnitModel>(this, OnUnitSetChanged);
            if (currentUnit == null)
                return;

            UnitSetId = currentUnit.Id;
            Family = currentUnit.Family;
            Value = currentUnit.DefaultValue;
            // Name is not set here. It is filled only after a successful conversion.
            Symbol = currentUnit.Symbol;
        }

        void OnUnitSetChanged(ChangeUnitModel changeUnitModel)
        {
            if (Family != changeUnitModel.NewUnitSet.Family)
                return;

            // Already in the target unit, so there is nothing to convert.
            if (UnitSetId == changeUnitModel.NewUnitSet.Id)
                return;

            // Converts the current Value.
            var newUnit = UnitConverter.Convert(changeUnitModel, Value);
            if (newUnit == null)
                return;

            // Name is the enum member's text from ToString, not the Symbol.
            Name = newUnit.Name.ToString();
            Value = newUnit.DefaultValue;
            Symbol = newUnit.Symbol;
            UnitSetId = newUnit.Id;
        }
    }
}
