/*
 * Example run of the library on one PDF: renders and enhances its pages, reads them with Tesseract
 * or from the PDF's text layer, and prints the text, its quality and the XML of word positions.
 */
using System;
using System.IO;
using DalreFen.Core;
using DalreFen.Core.Interfaces;
using DalreFen.Core.OcrEngines;

namespace DalreFen.Example
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var param = new OcrParams(false);
            Languages lang = param.Language;
            // The language comes from the fourth argument, parsed case-insensitively; with fewer
            // arguments the default from OcrParams stays, and a fourth argument that fails to
            // parse prints the usage and exits with 1.
            if (args.Length == 0 || (args.Length > 3 && !Enum.TryParse(args[3], true, out lang)))
            {
                Console.WriteLine("Użycie: dotnet run --project example -- <plik.pdf> [tesseract|pdf] [magick|opencv] [język, np. NIEMIECKI]");
                return 1;
            }
            string file = args[0];
            if (!PdfValidator.IsPdf(file))
            {
                Console.WriteLine($"Plik {file} nie jest plikiem PDF");
                return 1;
            }

            param.Language = lang;
            // Only the exact text "opencv" switches filtering; any other value keeps the OcrParams
            // default.
            if (args.Length > 2 && args[2] == "opencv")
                param.RodzajFiltrowania = RodzajFiltrowaniaImg.OpenCV;

            // Any second argument other than exactly "pdf", or none at all, selects Tesseract.
            IOcr engine = args.Length > 1 && args[1] == "pdf" ? new PdfLayerTextEngine() : new TesseractEngine();
            engine.ThreadCount = param.SecondThread ? 2 : 1;
            // Engine messages go to standard error, so standard output holds only the results.
            engine.OcrEvent += (s, e) => Console.Error.WriteLine((e.IsError ? "Błąd: " : "") + e.Msg);

            using (var conv = new PdfConverter(file, 300, engine))
            {
                conv.Init(Path.Combine(Path.GetTempPath(), "DalreFen.Example"), param.Language);
                conv.RodzajFiltrowania = param.RodzajFiltrowania;
                // Wait blocks Main until conversion finishes, so PdfConvertResult is complete when
                // it is checked.
                conv.DoConvertTask().Wait();
                if (!conv.PdfConvertResult.Ok)
                {
                    Console.WriteLine(conv.Error);
                    return 1;
                }

                // The page items produced by the conversion go to the same engine that was handed
                // to the converter.
                var result = engine.RecognizeImage(conv.PdfConvertResult.InvoiceItems, OcrParamFlag.Blok);
                if (result.IsError)
                {
                    Console.WriteLine(result.Error);
                    return 1;
                }
                Console.WriteLine($"Stron: {conv.PdfConvertResult.InvoiceItems.Count}");
                Console.WriteLine(result.TxtRazem);
                Console.WriteLine($"Jakość: {result.Quality:0.00}");
                Console.WriteLine(result.XmlResult);
            }
            // Exit code 0 is reached only after every output is printed; each failure above
            // returns 1.
            return 0;
        }
    }
}
