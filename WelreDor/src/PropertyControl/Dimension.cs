/*
 * Describes the physical dimension of an option value: its standard unit, the other units it can
 * be shown in with their factors relative to that standard unit, the step between neighbouring
 * values, and how many decimal digits that step needs. Instances come only from
 * getDimensionByString, which maps a name to the Dimensions enum and lets the private constructor
 * fill the unit table. convertUnitXtoUnitY converts through the factor table, using a tangent
 * formula for grade, and getDigitPrecisionForUnit reuses it to rescale the step before it
 * recomputes the digit count.
 */
using System;
namespace WelreDor.PropertyControl
{
  using System.Collections.Generic;

  public class Dimension
  {
    public Dimensions DimensionType;

    /// <summary>
    /// Number of decimal digits to show. The constructor sets it, and getDigitPrecisionForUnit
    /// overwrites it each time it converts the step into another unit.
    /// </summary>
    int DigitprecisionForCurrentUnit;

    public string standardUnit;    

    /// <summary>
    /// Step between neighbouring values. getCurrentStepfromUnit treats it as expressed in
    /// standardUnit and scales it by the target unit's factor.
    /// </summary>
    public float stepfromDeviceUnitToStandardUnit;

    /// <summary>
    /// Maps each unit name to how many of that unit make one standardUnit; the standard unit itself
    /// has factor 1.
    /// </summary>
    public Dictionary<string, double> Units;

    /// <summary>
    /// Converts step from standardUnit into unit and derives the digit count from the result. For
    /// example, a length step of 0.1 m in km is 0.0001, which gives 4 digits. An empty unit or the
    /// grade dimension keeps the stored value. The result is also stored, so later calls with an
    /// empty unit return it.
    /// </summary>
    public int getDigitPrecisionForUnit(string unit, float step)
    {
      try
      {
        if (unit == "") return this.DigitprecisionForCurrentUnit;

        if (standardUnit == "%") return this.DigitprecisionForCurrentUnit;

        this.CalculateDigitPrecision((float)convertUnitXtoUnitY(standardUnit, unit, step));
        return this.DigitprecisionForCurrentUnit;
      }

      catch (Exception ex) {
        throw ex;
      }

    }

    /// <summary>
    /// Divides by the source factor to reach the standard unit, then multiplies by the destination
    /// factor: 2 km becomes 2 / 0.001 * 1 = 2000 m. An unknown unit name throws
    /// KeyNotFoundException from the dictionary.
    /// </summary>
    public double convertUnitXtoUnitY(string sourceUnit, string destinationUnit, double sourceValue)
    {
      if (sourceUnit == destinationUnit)
        return sourceValue;

      // special care for grade
      if (standardUnit == "%")
      {
       
        // Grade is not linear, so percent and degrees convert through the slope angle. 100 % gives
        // atan(1) = 45°, and 45° gives tan(45°) * 100 = 100 %.
        if (sourceUnit == "%" && destinationUnit == "°")
                    return Math.Atan(sourceValue / 100) * 180 / Math.PI;

        if (sourceUnit == "°" && destinationUnit == "%")
                    return Math.Tan(sourceValue * Math.PI / 180) * 100;
      }

      double sourceFactor = Units[sourceUnit];
      double destinationFactor = Units[destinationUnit];

      return sourceValue / sourceFactor * destinationFactor;
    }

    public enum Dimensions { length, time, Switch, speed, tableIndex, weight, grade, integer };// save the dimentions for control options

    /// <summary>
    /// Fills Units for the given dimension. integer, Switch, tableIndex and weight fix the
    /// precision at 0, while length, speed, time and grade compute it from step. The step itself is
    /// stored for every dimension.
    /// </summary>
    private Dimension(Dimension.Dimensions dimension, float step)
    {
      bool needsDigitPrecision = false;
      this.DimensionType = dimension;
      this.Units = new Dictionary<string, double>();


      switch (dimension)
      {
            case Dimensions.integer:
                this.standardUnit = "";
                this.Units.Add("", 1);
                this.DigitprecisionForCurrentUnit = 0;
                break;
            case Dimensions.length:
                this.standardUnit = "m";
                this.Units.Add("m", 1);
                this.Units.Add("km", 0.001);
                this.Units.Add("miles", 0.000621371192);
                needsDigitPrecision = true;
                break;
            case Dimensions.speed:
                this.standardUnit = "m/s";
                this.Units.Add("m/s", 1);
                this.Units.Add("km/h", 3.6);
                this.Units.Add("mph", 2.2369362912);
                this.Units.Add("m/min", 60);
                needsDigitPrecision = true;
                break;
            case Dimensions.Switch:
                this.standardUnit = "";
                this.Units.Add("", 1);
                this.DigitprecisionForCurrentUnit = 0;
                break;
            case Dimensions.tableIndex:
                this.standardUnit = "";
                this.Units.Add("", 1);
                this.DigitprecisionForCurrentUnit = 0;
                break;
            case Dimensions.time:
                this.standardUnit = "s";
                this.Units.Add("s", 1);
                this.Units.Add("ms", 1000);
                this.Units.Add("min", 1.0 / 60.0);
                this.Units.Add("h", 1.0 / 3600.0);
                needsDigitPrecision = true;
                break;
            case Dimensions.weight:
                this.standardUnit = "kg";
                this.Units.Add("kg", 1);
                this.DigitprecisionForCurrentUnit = 0;
                break;
            case Dimensions.grade:
                this.standardUnit = "%";
                this.Units.Add("%", 1);
                // Both grade units have factor 1 because convertUnitXtoUnitY converts between them
                // by formula, not through the table.
                this.Units.Add("°", 1);
                needsDigitPrecision = true;
                break;
        }


      if (needsDigitPrecision)
        this.CalculateDigitPrecision(step);

      this.stepfromDeviceUnitToStandardUnit = step;
    }

    /// <summary>
    /// Counts the decimal places needed to show step. A negative or zero step gives 0. A step of 1
    /// or more gives 1 only when its first decimal is non-zero: 2.5 gives 1 and 3 gives 0.
    /// </summary>
    private void CalculateDigitPrecision(float step)
    {
      if (step < 0)
      {
        this.DigitprecisionForCurrentUnit = 0;
        return;
      }

      if (step >= 1)
      {
        
        if ((int)(step * 10) % 10 == 0) this.DigitprecisionForCurrentUnit = 0;
        else this.DigitprecisionForCurrentUnit = 1;
        return;
      }

      if (step == 0) 
      {
        this.DigitprecisionForCurrentUnit = 0;
        return;
      }

      float testValue = step;
      int exp = 0;
      
      // Shifts the decimal point until the value reaches 1, counting the shifts; a value within
      // 0.01 below 1 counts as reached. For 0.05 the value is 0.5 after one shift and 5 after two,
      // so the result is 2 digits.
      while (testValue + 0.01 < 1)
      {
        ++exp;
        testValue *= 10;
      }

      if ((int)(testValue * 10) % 10 == 0) this.DigitprecisionForCurrentUnit = exp;
      else this.DigitprecisionForCurrentUnit = exp;
    }

    /// <summary>
    /// Returns a copy of the unit names, so callers cannot change the dictionary keys through it.
    /// </summary>
    public string[] getCurrentDimensionUnits()
    {
      string[] units = new string[this.Units.Keys.Count];
      this.Units.Keys.CopyTo(units, 0);
      return units;
    }

    /// <summary>
    /// Liefert den Abstand zwischen zwei benachbarten Werten der Dimension
    /// </summary>
    /// <param name="unit">Eine Einheit die in der Ausgabe verwendet werden soll</param>
    /// <returns>Den minimalen Abstand von einem Wert x zu benachbarten Nachbarn</returns>
    public double getCurrentStepfromUnit(string unit)
    {
      if (!Units.ContainsKey(unit)) throw new Exception("Unit not found");

      // For time with a step of 0.5 and unit ms this returns 1000 * 0.5 = 500. For grade, both
      // units return the step unchanged because both factors are 1.
      return Units[unit] * this.stepfromDeviceUnitToStandardUnit;
    }

    /// <summary>
    /// Erzeugt eine Dimension anhand des Strings unter Berücksichtigung der Schrittweite
    /// </summary>
    public static Dimension getDimensionByString(string DimensionId, float step)
    {
      // Names must match a Dimensions member exactly, including case, or Enum.Parse throws. Only
      // the lowercase name switch is mapped onto the Switch member.
      if (DimensionId.Equals("switch")) DimensionId = "Switch";
      Dimensions MyDimension = (Dimensions)Enum.Parse(typeof(Dimensions), DimensionId);
      return new Dimension(MyDimension, step);
    }
  }
}
