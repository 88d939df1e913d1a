/*
 * Converts between packed ARGB integers and "#rrggbb" strings, dropping the alpha byte when
 * formatting and forcing it to FF when parsing.
 */
using System.Globalization;

namespace BattleScry.Plugin.Rts.Colors;

public static class ColorConverter
{
    public static string ColorIntToString(int input)
    {
        var intString = input.ToString("x8");
        return "#" + intString.Substring(2, intString.Length - 2);
    }

    public static int ColorStringToInt(string input)
    {
        // Any input other than "#" plus six hex digits yields 0.
        if (input.StartsWith("#") && input.Length == 7
            && int.TryParse("FF" + input[1..], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var inputInt))
        {
            return inputInt;
        }

        return 0;
    }
}
