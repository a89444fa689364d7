/*
 * Treats a file as a PDF when any of its first four text lines contains the %PDF- marker, in any
 * letter case; any read error counts as not a PDF.
 */
using System;
using System.Linq;
using System.IO;

namespace DalreFen.Core
{
    public class PdfValidator
    {
        public static bool IsPdf(string file) 
        {
            try
            {
                var linie = File.ReadAllLines(file);
                if (linie.Length > 4)
                    linie = linie.Take(4).ToArray();
                foreach (var linia in linie)
                {
                    if (linia.ToUpper().IndexOf("%PDF-") > -1)
                        return true;
                }
                return false;
            }
            catch { return false; }
        }
    }
}
