/*
 * Holds signed colour, density and contrast offsets, a rotation and two flags as event data. IsSet
 * is true when any offset is non-zero; rotation and flags do not count. ToString encodes the
 * offsets in steps of Increment. Copy and SetValues move state between instances.
 */
using System;
using System.Text;
using System.Windows.Media.Imaging;

namespace ImageManage.Adjust
{
  public class AdjustValuesEventArgs : EventArgs
  {
    public bool Reset;
    public bool Hold;
    public sbyte Density;
    public sbyte Red;
    public sbyte Green;
    public sbyte Blue;
    public sbyte Contrast;
    public Rotation Rotation = Rotation.Rotate0;


    public bool IsSet
    {
      get
      {
        return Density != 0 || Red != 0 || Green != 0 || Blue != 0 || Contrast != 0;
      }
    }

    /// <summary>
    /// ToString divides each offset by this step using integer division, so the step must not be
    /// zero.
    /// </summary>
    public sbyte Increment = 3;
    /// <summary>
    /// Takes the offsets, Rotation and Hold; Reset and Increment keep their current values, whereas
    /// Copy takes every field.
    /// </summary>
    public void SetValues(AdjustValuesEventArgs adjustValues)
    {
      Red = adjustValues.Red;
      Green = adjustValues.Green;
      Blue = adjustValues.Blue;
      Density = adjustValues.Density;
      Contrast = adjustValues.Contrast;
      Rotation = adjustValues.Rotation;
      Hold = adjustValues.Hold;
    }

    public override string ToString()
    {
      var fixup = new StringBuilder();

      // Division truncates toward zero: with Increment 3, Blue 7 gives "2Y" and Blue -4 gives
      // "-1Y". Zero offsets add nothing, so all-zero values give an empty string.
      if (Blue != 0) fixup.Append((Blue / Increment).ToString() + "Y");
      if (Green != 0) fixup.Append((Green / Increment).ToString() + "M");
      if (Red != 0) fixup.Append((Red / Increment).ToString() + "C");
      if (Density != 0) fixup.Append((Density / Increment).ToString() + "D");
      if (Contrast != 0) fixup.Append((Contrast / Increment).ToString() + "T");

      return fixup.ToString();
    }

    public AdjustValuesEventArgs Copy()
    {
      var newClass = new AdjustValuesEventArgs();
      newClass.Blue = Blue;
      newClass.Density = Density;
      newClass.Green = Green;
      newClass.Hold = Hold;
      newClass.Increment = Increment;
      newClass.Red = Red;
      newClass.Contrast = Contrast;
      newClass.Reset = Reset;
      newClass.Rotation = Rotation;
      return newClass;
    }
  }
}
