/*
 * Lets the user pick the temperature unit set for the stored "Oil Temperature" preference and
 * saves the choice. The constructor loads the temperature unit sets into Units.
 * PageAppearingCommand reads the preference, builds CoolantTemperature from its unit set and value
 * and selects that set. The SelectedUnit setter remembers the previous set, so
 * SelectionChangedCommand can send a ChangeUnitModel with old and new sets and then write
 * CoolantTemperature back to the preference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LormeBex.Helper.Common;
using LormeBex.Helper.Enum;
using LormeBex.Helper.UnitConvertor;
using LormeBex.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;


namespace LormeBex.ViewModel
{
    public class UnitConverterViewModel : ViewModelBase
    {
        private const string OilTemperature = "Oil Temperature";

        private List<UnitSetModel> _units;
        private string _pickerPath;
        private UnitSetModel _selectedUnit;
        private UnitSetModel _previusUnit;
        private UnitParameter _oilPressure;
        private UnitParameter _coolantTemperature;

        private RelayCommand _pageAppearingCommand;
        private RelayCommand _selectionChangedCommand;

        public UnitConverterViewModel()
        {
            PickerPath = "Name";
            Messenger.Default.Register<ChangeUnitModel>(this, OnUnitChanged);

            try
            {
                // A failed read is swallowed, leaving Units null and the picker empty.
                Units = App.UnitSetDatabase.Get().Where(x => x.Family == UnitFamily.Temperature).ToList();

            }
            catch (System.Exception)
            {
            }
        }

        public List<UnitSetModel> Units
        {
            get { return _units; }
            set { Set(ref _units, value); }
        }

        public string PickerPath
        {
            get { return _pickerPath; }
            set { Set(ref _pickerPath, value); }
        }

        public UnitSetModel SelectedUnit
        {
            get { return _selectedUnit; }
            set
            {
                // The outgoing value is kept before Set, because SelectionChangedCommand needs
                // both the old and the new unit set.
                _previusUnit = _selectedUnit;
                Set(ref _selectedUnit, value);
            }
        }


        public UnitParameter OilPressure
        {
            get { return _oilPressure; }
            set { Set(ref _oilPressure, value); }
        }

        public UnitParameter CoolantTemperature
        {
            get { return _coolantTemperature; }
            set { Set(ref _coolantTemperature, value); }
        }

        #region Relay commands

        public RelayCommand PageAppearingCommand
        {
            get { return _pageAppearingCommand ?? (_pageAppearingCommand = new RelayCommand(ExecutePageAppearingCommand)); }
        }

        private void ExecutePageAppearingCommand()
        {
            // First throws InvalidOperationException when no preference with that name exists, and
            // the second query throws likewise when its UnitSetId matches no unit set.
            var unitModel = App.UserPreferenceDatabase.Get().Where(x => x.Name.Equals(OilTemperature, StringComparison.OrdinalIgnoreCase)).First();
            var unitSetModel = App.UnitSetDatabase.Get().Where(x => x.Id == (unitModel.UnitSetId)).First();
            CoolantTemperature = new UnitParameter(unitSetModel.Name);
            CoolantTemperature.Value = unitModel.Value;
            SelectedUnit = unitSetModel;
        }

        public RelayCommand SelectionChangedCommand
        {
            get { return _selectionChangedCommand ?? (_selectionChangedCommand = new RelayCommand(ExecuteSelectionChangedCommand)); }
        }

        private void ExecuteSelectionChangedCommand()
        {
            // With no earlier selection, such as the first one made on page appearing, no change
            // message is sent and nothing is saved.
            if (_previusUnit == null)
            {
                return;
            }
            ChangeUnitModel changeUnitModel = new ChangeUnitModel();
            changeUnitModel.OldUnitSet = _previusUnit;
            changeUnitModel.NewUnitSet = SelectedUnit;
            Messenger.Default.Send(changeUnitModel);

            var unitModel = App.UserPreferenceDatabase.Get().Where(x => x.Name.Equals(OilTemperature, StringComparison.OrdinalIgnoreCase)).First();
            // The preference takes the unit set id and value held by CoolantTemperature after the
            // message above has been sent.
            unitModel.UnitSetId = CoolantTemperature.UnitSetId;
            unitModel.Value = CoolantTemperature.Value;
            App.UserPreferenceDatabase.Update(unitModel);


        }

        #endregion

        #region Messages

        private void OnUnitChanged(ChangeUnitModel changeUnitModel)
        {
        }

        #endregion

    }
}
