/*
 * Holds one OCR result: the full text, its lines of words, a success flag and an error message.
 */
using DalreFen.Core.DocItems;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalreFen.Core.Items
{
    /// <summary>
    /// Wynikowe dane z odczytu
    /// </summary>
    public class OcrOutputItem
    {
        public string ResultTXT { get; set; } = String.Empty;

        public List<LineItem> AllLines { get; set; } = new List<LineItem>();

        public bool OK { get; set; } = true;

        public String ErrorMsg { get; set; } = String.Empty;

        /// <summary>
        /// Averages WordQuality over the words of all lines and returns 0 when there are none;
        /// qualities 90 and 70 give 80.
        /// </summary>
        public double Quality()
        {
            var w = AllLines.SelectMany(c => c.Words).ToList();
            double v = w.Sum(x => x.WordQuality);
            return w.Count > 0 ? v / w.Count : 0;
        }
    }
}
