using System;
using System.Numerics;
using System.Text;

/// <summary>
/// Converts numbers to strings and back, using the characters of a given alphabet as digits
/// </summary>
internal static class BaseConversion
{
    /// <summary>
    /// Transform a numeric into a string, using the given alphabet as base
    /// This function does not check the string parameter
    /// </summary>
    /// <param name="num"></param>
    /// <param name="baseValue"></param>
    /// <returns></returns>
    public static string ToBaseString(this int num, string baseValue)
    {
        return EncodeInBase((ulong)num, baseValue);
    }

    /// <summary>
    /// Transform a numeric into a string, using the given alphabet as base
    /// This function does not check the string parameter
    /// </summary>
    /// <param name="num"></param>
    /// <param name="baseValue"></param>
    /// <returns></returns>
    public static string EncodeInBase(this ulong num, string baseValue)
    {
        ulong baseTo = (ulong)baseValue.Length;
        var sb = new StringBuilder();

        do
        {
            ulong currentRemainder = num % baseTo;

            sb.Insert(0, baseValue[(int)currentRemainder].ToString());

            num = (num - currentRemainder) / baseTo;
        } while (num > 0);

        return sb.ToString();
    }

    /// <summary>
    /// Transform a string into a numeric value, using the given alphabet as base
    /// This function does not check the string parameter
    /// </summary>
    /// <param name="num">String to transform to numeric</param>
    /// <param name="baseValue"></param>
    /// <param name="result"></param>
    /// <returns>True if the string could be transformed into an <see cref="int"/> value</returns>
    public static bool TryParseBaseInt(this string num, string baseValue, out int result)
    {
        result = 0;

        if (!TryParseBaseUlong(num, baseValue, out ulong value))
            return false;

        result = (int)value;
        return true;
    }

    public static bool TryParseBaseUlong(this string num, string baseValue, out ulong result)
    {
        ulong result2 = 0;
        var baseFrom = (ulong)baseValue.Length;

        for (int i = 0; i < num.Length; i++)
        {
            var currentPower = baseValue.IndexOf(num[i]);

            if (currentPower < 0)
            {
                result = default;
                return false;
            }

            checked
            {
                try
                {
                    result2 = result2 * baseFrom;
                    result2 = result2 + (uint)currentPower;
                }
                catch (OverflowException)
                {
                    result = default;
                    return false;
                }
            }
        }

        result = result2;
        return true;
    }
}
