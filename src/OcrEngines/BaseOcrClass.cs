/*
 * Shared base for OCR engines: RecognizeImage sends each page through the virtual ReadPdfFile,
 * either in parallel, for the first page only, or one page at a time, and stores each output in a
 * concurrent dictionary keyed by image path. It then merges the successful pages in input order,
 * with line numbers continuing across pages, collects page errors, and serialises all word
 * positions to XML. Listeners get progress and errors through OcrEvent, tagged with DocIndex.
 */
using DalreFen.Core.DocItems;
using DalreFen.Core.Events;
using DalreFen.Core.Items;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Drawing;
using Common.Functions;
using System.Diagnostics;
using ImageMagick;

namespace DalreFen.Core.OcrEngines
{
    public class BaseOcrClass
    {
        public event OcrEventHandler OcrEvent;

        public string Error { get; protected set; } = string.Empty;

        public int ThreadCount { get; set; } = 1;

        public string DocIndex { get; set; } = string.Empty;

        protected readonly char[] bad_chars = new char[] { '\'', ';', '~', '`', '^' };

        public virtual OcrEngine VersionOCR { get; }

        public bool MultiThreadOcr { get; protected set; } = true;

        public string TmpDir { get; set; } = string.Empty;

        protected Stopwatch timer = new Stopwatch();

        /// <summary>
        /// When MultiThreadOcr is false, true makes RecognizeImage read only items[0]; the other
        /// items then have no stored result and are skipped during the merge.
        /// </summary>
        protected bool onlyPdf = false;

        public BaseOcrClass()
        {
            // Init is virtual, so a derived override runs here before the derived constructor
            // body.
            Init();
        }

        protected virtual void OnOcrEvent(OcrEvent e)
        {
            OcrEvent?.Invoke(this, e);
        }


        protected void AddEvent(string msg, bool is_error)
        {
            OcrEvent e = new OcrEvent(msg, is_error, DocIndex);
            OnOcrEvent(e);
        }


        public virtual void Init()
        {
            // TmpDir is still empty at construction, so the base Init always switches it to a TMP
            // folder under the system temp path and creates that folder.
            if (!Directory.Exists(TmpDir))
            {
                TmpDir = Path.Combine(Path.GetTempPath(), "TMP");
                Directory.CreateDirectory(TmpDir);
            }
        }

        /// <summary>
        /// Saves the image under TmpDir with a GUID-based .tif name so that the file-based overload
        /// can inspect it from disk, then deletes it.
        /// </summary>
        public int GetImageRotate(System.Drawing.Image img)
        {

            string tmpImg = Path.Combine(TmpDir, Guid.NewGuid().ToString() + ".tif");
            img.Save(tmpImg);
            int rotate = GetImageRotate(tmpImg);
            File.Delete(tmpImg);
            return rotate;
        }

        /// <summary>
        /// Sprawdzenie položenia obrazka
        /// </summary>
        public virtual int GetImageRotate(string file) { return 0; }


        /// <summary>
        /// Removes every occurrence of each bad character, e.g. "it's;ok" becomes "itsok".
        /// </summary>
        protected void ReplaceTxt(ref string txt)
        {
            foreach (var item in bad_chars)
            {
                txt = txt.Replace(item.ToString(), "");
            }
        }



        /// <summary>
        /// Reads one page and stores its output under the page's ImageToOcr path; TryAdd keeps the
        /// first output when two items share a path, and the output is also returned.
        /// </summary>
        protected OcrOutputItem ParseText(
          ConcurrentDictionary<string, OcrOutputItem> dictResultOcr,
          InvoiceItem ocrItem,
          OcrParamFlag p,
          params Languages[] lang)
        {
            var o = ReadPdfFile(ocrItem, p, lang);
            dictResultOcr.TryAdd(ocrItem.ImageToOcr, o);
            return o;
        }


    /// <summary>
    /// Przetworzenie pliku PDF jako jedna strona albo wiele
    /// <paramref> 
    /// <paramref name="items"/> 
    /// Wszystkie strony PDF
    /// </paramref> 
    /// </summary>
        public ResultsItem RecognizeImage(List<InvoiceItem> items, OcrParamFlag p)
        {
            ResultsItem result = new ResultsItem()
            {
                OcrEngine = this.VersionOCR
            };
            ConcurrentDictionary<string, OcrOutputItem> dictResultOcr = new ConcurrentDictionary<string, OcrOutputItem>();
            try
            {
                // Empty input returns an error result instead of throwing, after notifying
                // listeners.
                if (items == null || items.Count == 0)
                {
                    AddEvent("Brak plików", true);
                    result.IsError = true;
                    result.Error = "Brak plików";
                    return result;
                }

                timer.Reset();
                timer.Start();


                // Multithreaded mode takes priority over onlyPdf; Parallel.ForEach blocks until
                // every page is done, so the dictionary is complete before the merge.
                if (this.MultiThreadOcr)
                {
                    Parallel.ForEach(items, new ParallelOptions()
                    {
                        MaxDegreeOfParallelism = ThreadCount,
                    }, (item) =>
                    {
                        ParseText(dictResultOcr, item, p, item.Langs.ToArray());
                    });
                }
                else if (onlyPdf)
                {
                    ParseText(dictResultOcr, items[0], p, items[0].Langs.ToArray());
                }
                else
                {
                    items.ForEach(x => ParseText(dictResultOcr, x, p, x.Langs.ToArray()));
                }

                List<string> errors = new List<string>();
                int readPages = dictResultOcr.Count;


                // Iterating the input list rather than the dictionary restores page order after
                // parallel reads; each stored result is merged once, so pages with no stored result,
                // or sharing the path of a merged one, are skipped silently.
                foreach (var item in items)
                {
                    OcrOutputItem oo;
                    if (!dictResultOcr.TryRemove(item.ImageToOcr, out oo))
                    {
                        continue;
                    }

                    if (oo.OK)
                    {
                        result.TxtRazem += oo.ResultTXT;
                        // Overwritten by each successful page, so it ends with the languages of
                        // the last successful page.
                        result.Lang = item.Langs.ToArray();
                        // Line numbers are offset by the lines already merged: if page 1 gave 40
                        // lines, line n of page 2 becomes n+40.
                        int prevLine = result.Lines.Count;
                        result.Lines.AddRange(oo.AllLines.Select(x => new LineItem(x.Text, x.BaseText, x.LineNumer + prevLine, x.BlockNumber, x.Words, x.PageNumber)));
                    }
                    else
                    {
                        //Jeżeli jeden plik się nie powiedzie to ma nie wyświetlać
                        //ale musi wyświetlić jeżeli wszystkie pliki polegną
                        result.IsError = true;
                        errors.Add(oo.ErrorMsg);
                    }
                }

                // The combined message is set when every page read failed or more than one did; with
                // 1 of 3 pages failing only IsError is true, with 2 of 3 Error is filled as well.
                if (errors.Count == readPages || errors.Count > 1)
                {
                    result.Error = $"Błąd stron {string.Join("\n", errors)}";
                    result.IsError = true;
                }
                // The XML size is the widest page by the sum of all page heights, as if pages were
                // stacked top to bottom; the file name comes from the first item.
                result.XmlResult = GetXmlResult(result.Lines, items[0].PdfFileName, items.Max(x => x.Width), items.Sum(x => x.Height));
                return result;
            }
            catch (Exception ex)
            {
                AddEvent($"Błąd [PdfText] Plik: {items[0].PdfFileName}, Treść: {ex.Message}", true);
                result.IsError = true;
                result.Error = $"Błąd [RecognizeImage] - {ex.ToErrorMsg()}";
            }
            return result;
        }

        /// <summary>
        /// Przetworzenie pliku PDF (czytanie tektury i jsona)
        /// </summary>
        /// <param name="ocr_item">Nazwa pliku PDF</param>
        /// <param name="lang">Językai</param>
        protected virtual OcrOutputItem ReadPdfFile(InvoiceItem ocr_item, OcrParamFlag p, params Languages[] lang)
        {
            // The base version returns an empty output, so a plain BaseOcrClass recognises
            // nothing.
            return new OcrOutputItem();
        }


        /// <summary>
        /// Wyciągnięcie względnych pozycji słów
        /// </summary>
        protected string GetXmlResult(List<LineItem> lines, string fileName, int width, int height)
        {
            var words = lines.SelectMany(q => q.Words).ToList();
            ResultXML r = CreateXmlResult(words, fileName, width, height);
            return ResultXML.GetXmlString(r);
        }

        /// <summary>
        /// Tworzenie wersji XML
        /// </summary>
        /// <param name="words">Wszystkie słowa</param>
        /// <param name="file">plik</param>
        /// <param name="w">Ssrokość</param>
        /// <param name="h">Wyskość</param>
        ResultXML CreateXmlResult(List<WordItem> words, string file, int w, int h)
        {
            try
            {
                // A null word list, or any failure while building, yields null instead of a
                // partial XML object.
                if (words == null) return null;

                ResultXML r = new ResultXML()
                {
                    FileName = file,
                    Height = h,
                    Width = w
                };

                foreach (var item in words)
                {
                    r.Words.Add(new ResultWord()
                    {
                        Height = item.Height,
                        Width = item.Width,
                        X = item.X,
                        Y = item.Y,
                        Value = item.Text
                    });
                }
                return r;
            }
            catch
            {
                return null;
            }
        }


        protected string RemoveEmptyLines(string lines)
        {
            // Removes whitespace-only lines with their newline, and every carriage return, then
            // trims the end; "a\r\n\r\n  \r\nb\r\n" becomes "a\nb".
            return Regex.Replace(lines, @"^\s*$\n|\r", string.Empty, RegexOptions.Multiline).TrimEnd();
        }


    }

}
