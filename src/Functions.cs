/*
 * Keeps only letters, digits, whitespace, commas, periods, hyphens and percent signs from a
 * string, so "12,50 zł!" becomes "12,50 zł", and an empty string gives an empty result.
 */
using Common.Functions;
using System;
using System.Linq;
using System.Text;

namespace DalreFen.Core
{
    public static class Functions
    {

        public static string GetClearText(this string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in text)
            {
                if (char.IsLetterOrDigit(item) || char.IsWhiteSpace(item) || item == ',' || item == '.' || item == '-'|| item == '%')
                    sb.Append(item);
            }
            return sb.ToString();
        }
    }
}
