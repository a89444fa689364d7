/*
 * Tests TesseractEngine on the test PDF, rendered at 150. Pages are read from DoConvert's images
 * or from the cleaned images, and single files and System.Drawing images are read through
 * GetTextResult. Errors must appear both in the result and as error OcrEvents, one per failing
 * call.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalreFen.Core.DocItems;
using DalreFen.Core.Events;
using DalreFen.Core.Items;
using DalreFen.Core.OcrEngines;
using Xunit;

namespace DalreFen.Core.Tests
{
    public class TesseractEngineTests
    {
        private readonly string dir = TestPdf.NewDir();

        /// <summary>
        /// Checks that no error occurred and that the text holds words of both pages. The last line
        /// of page one, ending in PLN, must be followed by newlines and then page two's first line.
        /// The 3 + 2 lines keep their pages, each word matches its line's page, and the five line
        /// ids do not restart per page.
        /// </summary>
        private static void AssertBothPages(ResultsItem res)
        {
            Assert.False(res.IsError, res.Error);
            Assert.Contains("Faktura", res.TxtRazem);
            Assert.Contains("Termin", res.TxtRazem);
            Assert.Matches(@"PLN\n+Strona", res.TxtRazem);
            Assert.Equal(new[] { 1, 1, 1, 2, 2 }, res.Lines.Select(x => x.PageNumber));
            Assert.All(res.Lines, l => Assert.All(l.Words, w => Assert.Equal(l.PageNumber, w.PageNumber)));
            Assert.Equal(5, res.Lines.Select(x => x.LineId).Distinct().Count());
        }

        [Fact]
        public void RecognizeImage_ReadsAllEnhancedPages()
        {
            var engine = new TesseractEngine();
            using (var conv = new PdfConverter(TestPdf.Make(dir), 150, engine))
            {
                conv.Init(Path.Combine(dir, "tmp"), Languages.POLSKI);
                conv.DoConvert();
                var res = engine.RecognizeImage(conv.PdfConvertResult.InvoiceItems, OcrParamFlag.Blok);

                AssertBothPages(res);
                // Only a positive quality is required here; the text-layer engine is expected to
                // give exactly 100.
                Assert.True(res.Quality > 0);
                Assert.Contains(">Faktura</Word>", res.XmlResult);
            }
        }

        [Fact]
        public void RecognizeImage_SetOctSource_ReadsCleanedImages()
        {
            var engine = new TesseractEngine();
            using (var conv = new PdfConverter(TestPdf.Make(dir), 150, engine))
            {
                conv.Init(Path.Combine(dir, "tmp"), Languages.POLSKI);
                // Without DoConvert, SetOctSource(true) makes the engine read the cleaned images
                // Init already wrote.
                conv.PdfConvertResult.SetOctSource(true);
                AssertBothPages(engine.RecognizeImage(conv.PdfConvertResult.InvoiceItems, OcrParamFlag.Blok));
            }
        }

        [Fact]
        public void GetTextResult_ReadsFileAndImage()
        {
            var engine = new TesseractEngine();
            using (var conv = new PdfConverter(TestPdf.Make(dir), 150, engine))
            {
                conv.Init(Path.Combine(dir, "tmp"));
                // Index 1 is the second page, the one holding "Termin".
                string page = conv.PdfConvertResult.InvoiceItems[1].ClearImagePath;
                Assert.Contains("Termin", engine.GetTextResult(page));

                // A TIFF is read in place and stays the caller's file.
                string tif = Path.ChangeExtension(page, "tif");
                using (var m = new ImageMagick.MagickImage(page))
                    m.Write(tif);
                Assert.Contains("Termin", engine.GetTextResult(tif));
                Assert.True(File.Exists(tif));

                // libgdiplus decodes JPEG with the libjpeg that OpenCV's native runtime, once loaded
                // by another test, puts in its place, so the page goes to System.Drawing as BMP.
                string bmp = Path.ChangeExtension(page, "bmp");
                using (var m = new ImageMagick.MagickImage(page))
                    m.Write(bmp);
                using (var img = System.Drawing.Image.FromFile(bmp))
                    Assert.Contains("Termin", engine.GetTextResult(img));
            }
        }

        [Fact]
        public void RecognizeImage_Errors_GiveResultAndEvent()
        {
            var engine = new TesseractEngine();
            var events = new List<OcrEvent>();
            engine.OcrEvent += (s, e) => events.Add(e);

            // An empty list gives the "Brak plików" error and exactly one error event; Single
            // fails if more were raised.
            var empty = engine.RecognizeImage(new List<InvoiceItem>(), OcrParamFlag.Blok);
            Assert.True(empty.IsError);
            Assert.Equal("Brak plików", empty.Error);
            Assert.True(events.Single().IsError);

            // The item points to an image that does not exist, so reading it must fail.
            var item = new InvoiceItem(Path.Combine(dir, "brak.jpg"), "brak.pdf") { OcrBaseImage = true };
            var missing = engine.RecognizeImage(new List<InvoiceItem> { item }, OcrParamFlag.Blok);
            Assert.NotNull(missing);
            Assert.True(missing.IsError);
            Assert.NotEmpty(missing.Error);
            // The second failing call adds one more error event, making two in all.
            Assert.Equal(2, events.Count(x => x.IsError));
        }
    }
}
