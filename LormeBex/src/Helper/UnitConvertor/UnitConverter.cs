/*
 * Converts a numeric value when the user switches from one unit set to another. Convert reads the
 * family of the new unit set and asks a per-family helper to map the old and new unit names to a
 * UnitFunction. It then passes that function and the value to ConvertUnit. ConvertUnit does
 * arithmetic only for Fahrenheit to degrees Celsius. In that case the result is the DC row from
 * the app's unit database, with its DefaultValue overwritten by the converted number.
 */
using System;
using System.Linq;
using LormeBex.Helper.Enum;
using LormeBex.Model;

namespace LormeBex.Helper.UnitConvertor
{
    public class UnitConverter
    {
        /// <summary>
        /// Returns null whenever the chosen function has no conversion in ConvertUnit, including
        /// unknown families and unmatched name pairs, so callers must check for null. The helpers
        /// compare only the names of OldUnitSet and NewUnitSet, and OldUnitSet's family is never
        /// checked.
        /// </summary>
        public static UnitSetModel Convert(ChangeUnitModel changeUnitModel, decimal currentValue)
        {
            var function = UnitFunction.AsIs;
            switch (changeUnitModel.NewUnitSet.Family)
            {
                case UnitFamily.Temperature:

                    function = GetTemperatureFunction(changeUnitModel);
                    break;
                case UnitFamily.Pressure:
                    function = GetPressureFunction(changeUnitModel);
                    break;
                case UnitFamily.Liquid:
                    function = GetLiquidFunction(changeUnitModel);
                    break;
                case UnitFamily.FuelRate:
                    function = GetFuelRateFunction(changeUnitModel);
                    break;
                default:
                    break;
            }

            return ConvertUnit(function, currentValue);
        }

        /// <summary>
        /// Only DegF2DegC has a case here. AsIs and every other UnitFunction value leave unitSet
        /// null.
        /// </summary>
        public static UnitSetModel ConvertUnit(UnitFunction function, decimal currentValue)
        {
            UnitSetModel unitSet = null;
            switch (function)
            {
                case UnitFunction.DegF2DegC:
                    unitSet = DegreeF2DegreeC(currentValue);
                    break;
                default:
                    break;
            }

            return unitSet;
        }

        private static UnitSetModel DegreeF2DegreeC(decimal currentValue)
        {
            // First throws when the database has no DC row. This lookup sits outside the try
            // block, so that exception reaches the caller.
            var unitSet = App.UnitSetDatabase.Get().Where(x => x.Name == UnitName.DC).First();
            var newValue = currentValue;

            // If the arithmetic throws, for example on decimal overflow, the exception is
            // swallowed and the row is returned with the DefaultValue it was loaded with.
            try
            {
                var tempVal = newValue - 32;
                // Example: 212 becomes 212 - 32 = 180, then 180 × 5/9 ≈ 100. The ratio 5/9 is
                // computed first as a decimal, so it is already rounded to decimal precision
                // before the multiply.
                var ratio = 5m;
                ratio = ratio / 9m;
                tempVal *= ratio;
                unitSet.DefaultValue = tempVal;
            }
            catch (Exception)
            {
            }
            return unitSet;
        }

        /// <summary>
        /// Returns DegF2DegC only for the pair F to DC. Any other pair, including DC to F, gives
        /// AsIs.
        /// </summary>
        private static UnitFunction GetTemperatureFunction(ChangeUnitModel changeUnitModel)
        {
            if (changeUnitModel.OldUnitSet.Name == UnitName.F
                && changeUnitModel.NewUnitSet.Name == UnitName.DC)
            {
                return UnitFunction.DegF2DegC;
            }

            return UnitFunction.AsIs;
        }

        private static UnitFunction GetPressureFunction(ChangeUnitModel changeUnitModel)
        {
            // Returns a function that ConvertUnit has no case for, so a pressure change yields null.
            if (changeUnitModel.OldUnitSet.Name == UnitName.psi
                && changeUnitModel.NewUnitSet.Name == UnitName.kPa)
            {
                return UnitFunction.psi2killoPascal;
            }

            return UnitFunction.AsIs;
        }

        /// <summary>
        /// Maps Gln to Ltr as Gallon2Littre. ConvertUnit has no case for that function, so this
        /// change also yields null.
        /// </summary>
        private static UnitFunction GetLiquidFunction(ChangeUnitModel changeUnitModel)
        {
            if (changeUnitModel.OldUnitSet.Name == UnitName.Gln
                && changeUnitModel.NewUnitSet.Name == UnitName.Ltr)
            {
                return UnitFunction.Gallon2Littre;
            }

            return UnitFunction.AsIs;

        }

        /// <summary>
        /// Maps Gph to Lph as GallonPH2LitrePH, which likewise has no case in ConvertUnit and so
        /// yields null.
        /// </summary>
        private static UnitFunction GetFuelRateFunction(ChangeUnitModel changeUnitModel)
        {
            if (changeUnitModel.OldUnitSet.Name == UnitName.Gph
                && changeUnitModel.NewUnitSet.Name == UnitName.Lph)
            {
                return UnitFunction.GallonPH2LitrePH;
            }

            return UnitFunction.AsIs;
        }
    }
}
