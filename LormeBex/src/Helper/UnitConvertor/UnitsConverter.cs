/*
 * Converts measurements from imperial to metric: Fahrenheit text to Celsius, gallons to liters and
 * psi to kilopascals, each rounded to one decimal place. Private selectors compare a
 * ChangeUnitModel's old and new unit names to pick the UnitFunction for a temperature, pressure,
 * liquid or fuel-rate change, and return AsIs for any other pair.
 */
using System;
using LormeBex.ViewModel;
using Xamarin.Essentials;
using System.Globalization;

using LormeBex.Helper.Enum;
using LormeBex.Model;

namespace LormeBex.Helper.UnitConvertor
{
    public class UnitsConverter
    {
        public double DegreeFToDegreeC(string convertvalues)
        {
            double value = 0.0;
            // Parsing with en-US rules reads "98.6" with a decimal point whatever the device
            // culture; parsing runs before the try, so malformed text throws to the caller.
            CultureInfo ci = new CultureInfo("en-US");
            double converttorelevantvalue = Convert.ToDouble(convertvalues, ci.NumberFormat);
            try
            {
                value = (converttorelevantvalue - 32);
                // Building 5/9 from doubles keeps the factor fractional, as integer 5/9 would be
                // zero. Example: "212" gives (212 - 32) * 5/9 = 100.0.
                double a = 5;
                double b = 9;
                a = a / b;
                value = value * a;
                /*If suppose Decimals values Come After convert then 
                 * Add That Particular Method for Round Of That Values With 1 Place Decimals*/
                value = Math.Round(value, 1);
            }
            catch (Exception ex)
            {
            }
            return value;
        }

        public double GalonToLiter(double currentvalue)
        {
            double value = 0.0;
            try
            {
                // One US gallon is 3.78541 liters, so 2 gives 7.57082, rounded to 7.6.
                value = currentvalue * 3.78541;
                value = Math.Round(value, 1);
            }
            catch (Exception ex)
            {
            }
            return value;
        }

        public double PsiToKpa(double currentvalue)
        {
            double value = 0.0;
            try
            {
                // One psi is 6.89476 kPa, so 10 gives 68.9476, rounded to 68.9.
                value = currentvalue * 6.89476;
                value = Math.Round(value, 1);
            }
            catch (Exception ex)
            {
            }
            return value;
        }

        private static UnitFunction GetTemperatureFunction(ChangeUnitModel changeUnitModel)
        {
            // The reverse direction, DC to F, is not matched and falls through to AsIs.
            if (changeUnitModel.OldUnitSet.Name == UnitName.F && changeUnitModel.NewUnitSet.Name == UnitName.DC)
            {
                return UnitFunction.DegF2DegC;
            }

            return UnitFunction.AsIs;
        }

        private static UnitFunction GetPressureFunction(ChangeUnitModel changeUnitModel)
        {
            if (changeUnitModel.OldUnitSet.Name == UnitName.psi && changeUnitModel.NewUnitSet.Name == UnitName.kPa)
            {
                return UnitFunction.psi2killoPascal;
            }

            return UnitFunction.AsIs;
        }

        private static UnitFunction GetLiquidFunction(ChangeUnitModel changeUnitModel)
        {
            if (changeUnitModel.OldUnitSet.Name == UnitName.Gln && changeUnitModel.NewUnitSet.Name == UnitName.Ltr)
            {
                return UnitFunction.Gallon2Littre;
            }

            return UnitFunction.AsIs;
        }

        private static UnitFunction GetFuelRateFunction(ChangeUnitModel changeUnitModel)
        {
            if (changeUnitModel.OldUnitSet.Name == UnitName.Gph && changeUnitModel.NewUnitSet.Name == UnitName.Lph)
            {
                return UnitFunction.GallonPH2LitrePH;
            }

            return UnitFunction.AsIs;
        }

    }
}
