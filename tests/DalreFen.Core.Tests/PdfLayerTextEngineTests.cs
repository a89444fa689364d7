/*
 * Tests the engine that takes text from the PDF's own text layer rather than from images. It gives
 * words with page numbers and XML through RecognizeImage, and plain text through GetTextResult.
 * For a PDF built with no text it reports an error.
 */
using System;
using System.IO;
using System.Linq;
using DalreFen.Core.OcrEngines;
using Xunit;

namespace DalreFen.Core.Tests
{
    public class PdfLayerTextEngineTests
    {
        private readonly string dir = TestPdf.NewDir();

        [Fact]
        public void RecognizeImage_ReadsWordsOfEveryPage()
        {
            var engine = new PdfLayerTextEngine();
            // The engine is handed to the converter and then called directly with the converter's
            // items.
            using (var conv = new PdfConverter(TestPdf.Make(dir), 72, engine))
            {
                conv.Init(Path.Combine(dir, "tmp"));
                // Before DoConvert every page has the same empty OCR path; the text comes once.
                Assert.Equal(5, engine.RecognizeImage(conv.PdfConvertResult.InvoiceItems, OcrParamFlag.Blok).Lines.Count);
                // After DoConvert the same call must still give 3 + 2 lines, now with their
                // content checked.
                conv.DoConvert();
                var res = engine.RecognizeImage(conv.PdfConvertResult.InvoiceItems, OcrParamFlag.Blok);

                Assert.False(res.IsError, res.Error);
                Assert.Equal(OcrEngine.PdfLayerText, res.OcrEngine);
                Assert.Contains("Faktura VAT nr 12/2026", res.TxtRazem);
                Assert.Contains("Termin platnosci 14 dni", res.TxtRazem);
                var words = res.Lines.SelectMany(x => x.Words).ToList();
                // Single also proves that each word appears exactly once across both pages.
                Assert.Equal(1, words.Single(x => x.Text == "Faktura").PageNumber);
                Assert.Equal(2, words.Single(x => x.Text == "Termin").PageNumber);
                // The lines follow page order: three from the first page, two from the second, as
                // in TestPdf.Pages.
                Assert.Equal(new[] { 1, 1, 1, 2, 2 }, res.Lines.Select(x => x.PageNumber));
                // Text taken from the layer is expected at full quality, 100.
                Assert.Equal(100m, res.Quality);
                Assert.Contains(">Faktura</Word>", res.XmlResult);
            }
        }

        [Fact]
        public void GetTextResult_GivesPlainText()
        {
            // GetTextResult takes the PDF path itself; no converter is needed.
            string txt = new PdfLayerTextEngine().GetTextResult(TestPdf.Make(dir));
            Assert.Contains("Razem do zaplaty 1234,50 PLN", txt);
            Assert.Contains("Strona druga faktury", txt);
        }

        [Fact]
        public void PdfWithoutText_IsError()
        {
            var engine = new PdfLayerTextEngine();
            string skan = TestPdf.Make(dir, withText: false);
            using (var conv = new PdfConverter(skan, 72, engine))
            {
                conv.Init(Path.Combine(dir, "tmp"));
                conv.DoConvert();
                var res = engine.RecognizeImage(conv.PdfConvertResult.InvoiceItems, OcrParamFlag.Blok);

                // RecognizeImage reports the missing layer inside the result instead of throwing.
                Assert.True(res.IsError);
                Assert.Contains("Brak warstwy tekstowej", res.Error);
            }
            // GetTextResult throws for the same case; Assert.Throws needs the exact type
            // Exception, not a subclass.
            Assert.Equal("Brak warstwy tekstowej", Assert.Throws<Exception>(() => engine.GetTextResult(skan)).Message);
        }
    }
}
