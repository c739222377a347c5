/*
 * Declares three enums for units: conversion functions, unit names and unit families.
 */
using System;

namespace LormeBex.Helper.Enum
{
    //Calculation functions for UnitFamily
    public enum UnitFunction
    {
        DegF2DegC,
        GallonPH2LitrePH,
        Gallon2Littre,
        psi2killoPascal,
        /// <summary>
        /// AsIs is the only UnitFunction value that doesn't name a conversion.
        /// </summary>
        AsIs,
    }

    public enum UnitName
    {
        psi, kPa, F, DC, Gph, Lph, Gln, Ltr,
    }

    public enum UnitFamily
    {
        Pressure, Temperature, FuelRate, Liquid
    }
}
