/*
 * Converts a positive integer to a Roman numeral by repeatedly subtracting the largest value that
 * fits, including the subtractive pairs.
 */
using System.Collections.Generic;
using System.Text;

public class NumberConversionHelper
{
  public static string ToRomanNumber(int number)
  {
    StringBuilder stringBuilder = new StringBuilder();
    // These values are ascending and aligned by index with romanSymbols; the inner loop scans from
    // the end so larger values are tried first.
    int[] romanValues = new int[13]
    {
      1,
      4,
      5,
      9,
      10,
      40,
      50,
      90,
      100,
      400,
      500,
      900,
      1000
    };
    string[] romanSymbols = new string[13]
    {
      "I",
      "IV",
      "V",
      "IX",
      "X",
      "XL",
      "L",
      "XC",
      "C",
      "CD",
      "D",
      "CM",
      "M"
    };
    // Zero or negative input skips the loop and returns an empty string. Example: 14 first takes
    // X, leaving 4, then takes IV, giving XIV.
    while (number > 0)
    {
      for (int index = romanValues.Length - 1; index >= 0; --index)
      {
        if (number / romanValues[index] >= 1)
        {
          number -= romanValues[index];
          stringBuilder.Append(romanSymbols[index]);
          break;
        }
      }
    }
    return stringBuilder.ToString();
  }
}
