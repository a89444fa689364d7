/*
 * Reads the text already embedded in a PDF with PdfPig instead of recognizing images. For each
 * page, GetWords builds words from letters row by row and removes overlapping duplicates,
 * GroupWord buckets the words into lines by their bottom edge, splitting them again with
 * CheckWord, and each line is sorted left to right, joined into text by JoinWords and stored as a
 * LineItem holding WordItems. Any exception, including a PDF that yields no lines, ends as
 * OK=false with the message; the GetTextResult overloads turn that back into an exception.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using DalreFen.Core.Interfaces;
using DalreFen.Core.Items;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;

namespace DalreFen.Core.OcrEngines
{
    public class PdfLayerTextEngine : BaseOcrClass, IOcr
    {
        public override OcrEngine VersionOCR => OcrEngine.PdfLayerText;

        public void Dispose()
        {
        }

        /// <summary>
        /// Builds an InvoiceItem around the image and returns the text, rethrowing ReadPdfFile's
        /// error message as an exception.
        /// </summary>
        public string GetTextResult(System.Drawing.Image img)
        {
            var wynik = ReadPdfFile(new InvoiceItem(img, "", Languages.POLSKI));
            if (!wynik.OK)
                throw new Exception(wynik.ErrorMsg);

            return wynik.ResultTXT;
        }

        public string GetTextResult(string img_file)
        {
            // The argument is used both as the image path and as the PDF name, but ReadPdfFile
            // opens only PdfFileName, so it must name a PDF.
            var wynik = ReadPdfFile(new InvoiceItem(img_file, img_file, Languages.POLSKI));
            if (!wynik.OK)
                throw new Exception(wynik.ErrorMsg);

            return wynik.ResultTXT;
        }

        /// <summary>
        /// Sets the base-class flags for single-threaded, PDF-only operation.
        /// </summary>
        public override void Init()
        {
            this.MultiThreadOcr = false;
            this.onlyPdf = true;
        }

        protected override OcrOutputItem ReadPdfFile(InvoiceItem ocrItem, OcrParamFlag p = OcrParamFlag.Null, params Languages[] lang)
        {
            // The base call's return value is discarded; the result is built from scratch below.
            base.ReadPdfFile(ocrItem, p, lang);

            OcrOutputItem result = new OcrOutputItem();
            try
            {
                using (var document = PdfDocument.Open(ocrItem.PdfFileName))
                {
                    // Page numbers are 1-based; pages without words still advance the count.
                    int pgNo = 0;

                    foreach (var page in document.GetPages())
                    {
                        pgNo++;

                        var pageWords = GetWords(page);
                        if (pageWords.Count() == 0)
                            continue;

                        var dict = GroupWord(pageWords.ToList());

                        // Line numbers restart at 0 on every page.
                        int row = 0;
                        foreach (var dictItem in dict)
                        {
                            var words = dictItem.Value.OrderBy(x => x.BoundingBox.Left).ToArray();
                            string totalText = JoinWords(words);

                            var line = new DocItems.LineItem(totalText, row, 0, pgNo);
                            result.AllLines.Add(line);

                            foreach (var w in words)
                            {
                                // The text layer has no recognition confidence, so every word gets
                                // 100.
                                int conf = 100;
                                int wi = Convert.ToInt32(w.BoundingBox.Width);
                                int he = Convert.ToInt32(w.BoundingBox.Height);
                                int l = Convert.ToInt32(w.BoundingBox.Left);
                                // PDF y grows upward from the bottom edge; subtracting from the
                                // page height gives a distance from the top, e.g. height 842 and
                                // Top 800 give 42.
                                int t = Convert.ToInt32(page.Height - w.BoundingBox.Top);

                                DocItems.WordItem wtmp = new DocItems.WordItem(w.Text, l, t, he, wi, conf, 12, 10, row, Convert.ToSingle(page.Width), Convert.ToSingle(page.Height), pgNo, page.Rotation.Value);
                                line.Words.Add(wtmp);
                            }

                            row++;
                        }
                    }
                }
                if (result.AllLines.Count < 1)
                    throw new Exception("Brak warstwy tekstowej");

                // Each line's text is followed by a newline, including the last one.
                result.AllLines.ForEach(x =>
                {
                    result.ResultTXT += x.Text + "\n";
                });
            }
            catch (Exception ex)
            {
                result.OK = false;
                result.ErrorMsg = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Puts spaces before each word in proportion to the gap from the previous word's right
        /// edge, measured in the word's widest letter, at most 5, and one space after every word. A
        /// gap of 20 with widest letter 6 gives 3 spaces after truncation; the first word measures
        /// against its own right edge, so its gap is negative and gets none.
        /// </summary>
        private static string JoinWords(Word[] listWords)
        {
            var sb = new StringBuilder();
            double lastX = listWords[0].BoundingBox.Right;


            for (int i = 0; i < listWords.Length; i++)
            {
                var word = listWords[i];
                var letterWidth = word.Letters.Max(x => x.Width);
                var gap = word.BoundingBox.Left - lastX;
                var spaces = (int)(gap / letterWidth);

                for (int j = 0; j < spaces; j++)
                {
                    if (j >= 5)
                        break;

                    sb.Append(" ");
                }

                sb.Append(word.Text);
                sb.Append(" ");

                lastX = word.BoundingBox.Right;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Groups letters by exact baseline Y and walks the rows from the top of the page down. In
        /// each row a word ends at a space letter or where a letter starts more than 5 units from
        /// where the previous one ended, in either direction; spaces never enter a word. Each row
        /// then goes through ClearLine.
        /// </summary>
        private IEnumerable<Word> GetWords(Page page)
        {
            List<Word> all = new List<Word>();
            var g = page.Letters.GroupBy(x => x.Location.Y).OrderByDescending(x => x.Key);

            foreach (var gr in g)
            {
                if (!gr.Any())
                {
                    continue;
                }
                var letters = new List<Letter>();
                var res = new List<Word>();
                // Starting at the first letter's own start makes its gap 0, so it never splits.
                double curX = gr.First().StartBaseLine.X;

                foreach (var letter in gr)
                {
                    // Both positions are truncated to whole units; a previous end at 100.9 and a
                    // start at 107.2 give 107 - 100 = 7, which splits.
                    var gap = ((int)letter.StartBaseLine.X - curX);
                    curX = (int)letter.EndBaseLine.X;

                    if (letter.Value == " " || (gap > 5 || gap < -5))
                    {
                        if (letters.Count > 0)
                        {
                            var w = new Word(letters);
                            res.Add(w);
                            letters = new List<Letter>();
                        }
                    }

                    if (letter.Value != " ")
                        letters.Add(letter);
                }

                // Flushes the last word of the row, which no later letter closes.
                if (letters.Count > 0)
                {
                    var w = new Word(letters);
                    res.Add(w);
                }

                var lineWords = ClearLine(res);

                all.AddRange(lineWords);
            }
            return all;
        }

        /// <summary>
        /// Sorts the row by left edge and drops a word that has the same text as the word just
        /// before it in that order and starts before that word's right edge. Each word is compared
        /// with its sorted neighbour, not with the last word kept.
        /// </summary>
        private List<Word> ClearLine(List<Word> words)
        {
            var result = new List<Word>();
            if (words.Count == 0)
                return result;

            var wordsTmp = words.OrderBy(x => x.BoundingBox.BottomLeft.X).ToArray();
            result.Add(wordsTmp[0]);

            for (int i = 1; i < wordsTmp.Length; i++)
            {
                var _w1 = wordsTmp[i - 1];
                var _w2 = wordsTmp[i];

                var x1 = _w1.BoundingBox.BottomRight.X;
                var x2 = _w2.BoundingBox.BottomLeft.X;

                if (_w1.Text.Equals(_w2.Text) && x1 > x2)
                    continue;

                result.Add(_w2);
            }
            return result;
        }

        /// <summary>
        /// Walks the words in GetWords order. A word whose bottom is within 5 units of the current
        /// line bottom joins that line under the same key; otherwise its own bottom starts a new
        /// line. Bottoms 700.2, 698.0 and 690 give keys 700, 700 and 690. The line bottom is not
        /// moved by words that join it, and lineBottom starts at 0, so the first word with a bottom
        /// of 5 or more always starts a line. A later line whose rounded bottom equals an earlier
        /// key is merged into that key.
        /// </summary>
        protected Dictionary<int, List<Word>> GroupWord(List<Word> words)
        {
            if (words == null || words.Count == 0)
                return new Dictionary<int, List<Word>>();

            var dict = new Dictionary<int, List<Word>>();
            double lineBottom = 0;
            for (int i = 0; i < words.Count; i++)
            {
                double bottom = words[i].BoundingBox.Bottom;
                double distance = bottom - lineBottom;

                if ((distance > -5 && distance < 5) == false)
                    lineBottom = bottom;
                else
                    bottom = lineBottom;

                AddWord(dict, bottom, words[i]);
            }

            return dict;
        }

        private void AddWord(Dictionary<int, List<Word>> dict, double index, Word word)
        {
            // Convert.ToInt32 rounds to the nearest integer with ties to even, so 700.5 becomes
            // 700 and 701.5 becomes 702.
            int _index = Convert.ToInt32(index);
            var words = CheckWord(word);

            List<Word> list;
            if (dict.TryGetValue(_index, out list))
                list.AddRange(words);
            else
                dict.Add(_index, words);
        }

        /// <summary>
        /// Splits a word wherever a letter starts more than 1 unit after the previous letter ended;
        /// an end at 50 followed by a start at 52.5 splits. The letters left at the end always form
        /// one more word, so the result is never empty.
        /// </summary>
        private List<Word> CheckWord(Word word)
        {
            List<Word> list = new List<Word>();
            List<Letter> letters = new List<Letter>();

            double lastX = word.Letters.First().StartBaseLine.X;
            foreach (var l in word.Letters)
            {
                var gap = l.StartBaseLine.X - lastX;
                if (gap > 1 && letters.Count > 0)
                {
                    list.Add(new Word(letters.ToArray()));
                    letters.Clear();
                }

                letters.Add(l);
                lastX = l.EndBaseLine.X;
            }
            list.Add(new Word(letters.ToArray()));
            return list;
        }
    }
}
