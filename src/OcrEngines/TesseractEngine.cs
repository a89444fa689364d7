/*
 * Recognizes text in an image by running tesseract.exe from a Tesseract53 folder next to the
 * application, then rebuilding lines from the word boxes it reports. Calls go from GetTextResult
 * through ReadPdfFile to RunOcrProcess, which starts the process, reads its TSV output with
 * GetCsvRecords and builds lines in GetAllText. Output files and any converted image copy are
 * deleted in a finally block; errors are stored in OK and ErrorMsg, and GetTextResult rethrows
 * them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using CsvHelper;
using CsvHelper.Configuration;
using Common.Functions;
using ImageMagick;
using System.Diagnostics;
using DalreFen.Core.Interfaces;
using DalreFen.Core.Items;

namespace DalreFen.Core.OcrEngines
{
    public class TesseractEngine : BaseOcrClass, IOcr
    {
        public override OcrEngine VersionOCR => OcrEngine.Tesseract;

        private readonly string tesseractPath = String.Empty;
        private readonly string tmpDir = String.Empty;

        /// <summary>
        /// The tool folder and the temp output folder are fixed here; the output folder is created
        /// up front so every run can write into it.
        /// </summary>
        public TesseractEngine() : base()
        {
            this.tesseractPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tesseract53");
            this.tmpDir = Path.Combine(Path.GetTempPath(), "TMP");
            Directory.CreateDirectory(this.tmpDir);
        }

        public override int GetImageRotate(string image_path)
        {
            return 0; // Tesseract nie ma własnego rozpoznawania rotacji
        }

        public string GetTextResult(Image img)
        {
            // The image is written to a uniquely named BMP because the external process reads only
            // files; the file is deleted after OCR.
            string tmpFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".bmp");

            img.Save(tmpFile, ImageFormat.Bmp);

            // OcrBaseImage makes ImageToOcr return ClearImagePath, which this constructor set to
            // the temp file.
            var wynik = ReadPdfFile(new InvoiceItem(tmpFile, tmpFile, Languages.POLSKI) { OcrBaseImage = true }, OcrParamFlag.Blok, Languages.POLSKI);

            File.Delete(tmpFile);

            if (!wynik.OK)
                throw new Exception(wynik.ErrorMsg);

            return wynik.ResultTXT;
        }

        public string GetTextResult(string img_file)
        {
            var wynik = ReadPdfFile(new InvoiceItem(img_file, img_file, Languages.POLSKI) { OcrBaseImage = true }, OcrParamFlag.Blok, Languages.POLSKI);
            if (!wynik.OK)
                throw new Exception(wynik.ErrorMsg);

            return wynik.ResultTXT;
        }

        protected override OcrOutputItem ReadPdfFile(InvoiceItem ocrItem, OcrParamFlag p = OcrParamFlag.Null, params Languages[] lang)
        {
            // TmpDir is a base-class member, distinct from the private tmpDir field that holds the
            // output files.
            Directory.CreateDirectory(TmpDir);
            return RunOcrProcess(ocrItem, p, lang);
        }

        private OcrOutputItem RunOcrProcess(InvoiceItem ocrItem, OcrParamFlag param = OcrParamFlag.Null, params Languages[] lang)
        {
            OcrOutputItem result = new OcrOutputItem();

            // Base name without an extension; Tesseract appends .tsv and .txt to it.
            string tmpOutFile = Path.Combine(tmpDir, Guid.NewGuid().ToString());
            List<string> listOutputFiles = new List<string>() { "tsv", "txt" };

            string imageToOcr = Extensions.JpgToTiff(ocrItem.ImageToOcr);

            try
            {
                // Page segmentation mode is always 11, Tesseract's sparse-text mode, whatever
                // param or the item's PsmType say.
                string parameterPSM = " --psm 11 ";

                string parameterLang = "";
                // Each language contributes its description attribute, joined with plus signs;
                // descriptions a and b give -l a+b. With no languages no -l option is passed and
                // Tesseract uses its default.
                if (lang != null && lang.Length > 0)
                    parameterLang = "-l " + String.Join("+", lang.Select(c => c.DescriptionAttr()));

                // Quoted input path, quoted output base, options, then the config names tsv and
                // txt, which make Tesseract write both files.
                string exeParameter = "\"" + imageToOcr + "\" \"" + tmpOutFile + "\" " + parameterPSM + " " + parameterLang + " " + String.Join(" ", listOutputFiles);

                ProcessStartInfo processInfo = new ProcessStartInfo
                {
                    WorkingDirectory = tesseractPath,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                    FileName = Path.Combine(tesseractPath, "tesseract.exe"),
                    Arguments = exeParameter,
                };

                using var process = Process.Start(processInfo);
                process.WaitForExit();

                // A nonzero exit code becomes an exception, which the catch below records in the
                // result.
                if (process.ExitCode != 0)
                    throw new Exception("Error. Tesseract stopped with an error code = " + process.ExitCode);

                var records = GetCsvRecords(tmpOutFile);

                // Page number, size and rotation come from the item, not from the image.
                GetAllText(result, records, ocrItem.PageNumber, ocrItem.Width, ocrItem.Height, ocrItem.Rotate);

                result.OK = true;
            }
            catch (Exception e)
            {
                result.OK = false;
                result.ErrorMsg = ocrItem.ImageToOcr + " - " + e.ToErrorMsg();
            }
            finally
            {
                foreach (string f in listOutputFiles)
                {
                    if (File.Exists(tmpOutFile + "." + f))
                        File.Delete(tmpOutFile + "." + f);
                }

                // Only a converted copy has a different path, so the caller's own image is never
                // deleted.
                if (imageToOcr != ocrItem.ImageToOcr)
                    File.Delete(imageToOcr);
            }

            return result;
        }

        /// <summary>
        /// Reads the .tsv file as tab-separated values with a header row. NoEscape keeps quotes as
        /// literal text, and a null BadDataFound ignores malformed fields. Rows with negative
        /// confidence and rows whose text is empty after trimming spaces and quotes are dropped.
        /// </summary>
        private List<TessTsvItem> GetCsvRecords(string file)
        {
            file = file + ".tsv";
            if (!File.Exists(file))
                throw new Exception("Nie można znaleźć pliku tsv " + file);

            var config = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                Delimiter = "\t",
                HasHeaderRecord = true,
                Encoding = Encoding.UTF8,
                BadDataFound = null,
                Mode = CsvMode.NoEscape
            };

            using (var reader = new StreamReader(file))
            using (var csv = new CsvReader(reader, config))
            {
                var records = csv.GetRecords<TessTsvItem>().ToList();
                records = records.Where(w => w.Conf >= 0 && !String.IsNullOrEmpty(w.Text.Trim(new char[] { ' ', '"' }))).ToList();
                return records;
            }
        }

        /// <summary>
        /// Sorts the words by top edge and starts a new line when a word's top lies below the
        /// bottom of the word that opened the current line. With an opening word at top 100 and
        /// height 20, the bottom is 120: a word at 118 joins the line, and one at 125 opens the
        /// next. Words that join do not extend that bottom.
        /// </summary>
        private void GetAllText(OcrOutputItem ocrResult, List<TessTsvItem> list, int pageNr, int page_width, int page_height, int page_rotate)
        {
            list = list.OrderBy(x => x.Top).ToList();

            // With no words, AllLines and ResultTXT keep their empty defaults.
            if (list.Count == 0)
                return;

            int lineBottom = list[0].Top + list[0].Height;

            int row = 0;
            List<DocItems.LineItem> lines = new List<DocItems.LineItem>();
            DocItems.LineItem lineTmp = new DocItems.LineItem() { PageNumber = pageNr };

            foreach (TessTsvItem word in list)
            {
                // Em dashes are replaced with plain hyphens in the stored text.
                string t = word.Text.Replace("—", "-");

                DocItems.WordItem tmp = new DocItems.WordItem(t, word.Left, word.Top, word.Height, word.Width, word.Conf, 12, 8, 0, page_width, page_height, pageNr, page_rotate);

                if (word.Top > lineBottom)
                {
                    lines.Add(lineTmp);
                    row++;
                    lineTmp = new DocItems.LineItem() { PageNumber = pageNr, LineNumer = row };
                    lineBottom = word.Top + word.Height;
                }

                lineTmp.AddWord(tmp);
            }

            if (list.Count > 0)
                lines.Add(lineTmp);

            ocrResult.AllLines = lines;
            // Lines are joined with newlines and end with one more, the same shape as the PDF
            // text-layer engine's output.
            ocrResult.ResultTXT = String.Join("\n", lines.Select(z => z.Text)) + "\n";
        }
    }
}
