/*
 * Tests PdfConverter on the two-page PDF from TestPdf. They cover the file check, what Init
 * writes, DoConvert with both filter kinds (judged by pixel statistics), failure when a cleaned
 * image is gone, the first-page helpers, cleanup on Dispose, and LineItem's text cleaning. Several
 * tests pass a null engine, so conversion runs here without any OCR.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DalreFen.Core.DocItems;
using DalreFen.Core.Items;
using ImageMagick;
using Xunit;

namespace DalreFen.Core.Tests
{
    public class PdfConverterTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own fresh folder;
        /// nothing here deletes it afterwards.
        /// </summary>
        private readonly string dir = TestPdf.NewDir();

        [Fact]
        public void IsPdf_TellsPdfFromOtherFiles()
        {
            string txt = Path.Combine(dir, "faktura.txt");
            File.WriteAllText(txt, "Faktura VAT\n");

            Assert.True(PdfValidator.IsPdf(TestPdf.Make(dir)));
            Assert.False(PdfValidator.IsPdf(txt));
            // A path to no file at all gives false, the same as a file that is not a PDF.
            Assert.False(PdfValidator.IsPdf(Path.Combine(dir, "brak.pdf")));
        }

        [Fact]
        public void Init_GivesOneCleanedItemPerPage()
        {
            using (var conv = new PdfConverter(TestPdf.Make(dir), 100, null))
            {
                conv.Init(Path.Combine(dir, "tmp"), Languages.POLSKI, Languages.NIEMIECKI);

                var items = conv.PdfConvertResult.InvoiceItems;
                Assert.Equal(new[] { 1, 2 }, items.Select(x => x.PageNumber));
                foreach (var item in items)
                {
                    // At resolution 100 an A4 page of 595×842 points scales by 100/72 to about
                    // 826×1169 pixels; the ranges allow for rounding.
                    Assert.InRange(item.Width, 820, 830);
                    Assert.InRange(item.Height, 1165, 1175);
                    // Every item carries the languages given to Init, in the same order.
                    Assert.Equal(new[] { Languages.POLSKI, Languages.NIEMIECKI }, item.Langs);
                    // Init already writes the cleaned image of each page, before any DoConvert.
                    Assert.True(File.Exists(item.ClearImagePath));
                }
            }
        }

        [Theory]
        [InlineData(RodzajFiltrowaniaImg.MagickNET)]
        [InlineData(RodzajFiltrowaniaImg.OpenCV)]
        public async Task DoConvert_WritesDarkTextOnWhitePerPage(RodzajFiltrowaniaImg filtr)
        {
            using (var conv = new PdfConverter(TestPdf.Make(dir), 100, null))
            {
                conv.Init(Path.Combine(dir, "tmp"));
                conv.RodzajFiltrowania = filtr;
                await conv.DoConvertTask();

                Assert.True(conv.PdfConvertResult.Ok, conv.Error?.ToString());
                var paths = conv.PdfConvertResult.InvoiceItems.Select(x => x.ImagePath).ToList();
                // Two distinct paths show that each page is written to a file of its own, not over
                // one shared path.
                Assert.Equal(2, paths.Distinct().Count());
                foreach (var path in paths)
                {
                    using (var img = new MagickImage(path))
                    {
                        // A high mean with a low minimum means a page that is mostly white but
                        // still has dark pixels, which is the text.
                        var stat = img.Statistics().Composite();
                        Assert.True(stat.Mean > 230, $"{filtr}: tło nie jest białe ({stat.Mean})");
                        Assert.True(stat.Minimum < 60, $"{filtr}: brak ciemnego tekstu ({stat.Minimum})");
                    }
                }
            }
        }

        [Fact]
        public void DoConvert_MissingCleanedImage_SetsOkFalse()
        {
            using (var conv = new PdfConverter(TestPdf.Make(dir), 72, null))
            {
                conv.Init(Path.Combine(dir, "tmp"));
                // DoConvert reads the cleaned images that Init wrote, so removing one must make it
                // fail; the failure shows in Ok and Error rather than as an exception.
                File.Delete(conv.PdfConvertResult.InvoiceItems[0].ClearImagePath);
                conv.DoConvert();

                Assert.False(conv.PdfConvertResult.Ok);
                Assert.NotNull(conv.Error);
            }
        }

        [Fact]
        public void GetFirstPage_WritesJpegAndGivesImage()
        {
            string pdf = TestPdf.Make(dir);
            using (var conv = new PdfConverter(pdf, 72))
            {
                string jpg = conv.GetFirstPage(Path.Combine(dir, "tmp"));
                Assert.Equal(MagickFormat.Jpeg, new MagickImageInfo(jpg).Format);
            }
            // A second converter gives GetFirstPage1; at resolution 72 the image width equals the
            // A4 width of 595 points.
            using (var conv = new PdfConverter(pdf, 72))
                Assert.Equal(595u, conv.GetFirstPage1(Path.Combine(dir, "tmp")).Width);
        }

        [Fact]
        public void Dispose_RemovesEveryImageItWrote()
        {
            string tmp = Path.Combine(dir, "tmp");
            var conv = new PdfConverter(TestPdf.Make(dir), 72, null);
            conv.Init(tmp);
            conv.DoConvert();
            conv.GetFirstPage(tmp);
            // Five JPEGs: two pages each from Init and from DoConvert, plus the one first-page
            // image.
            Assert.Equal(5, Directory.GetFiles(tmp, "*.jpg").Length);

            // Dispose is called directly, not through using, so the folder can be checked after
            // it; the folder itself stays.
            conv.Dispose();
            Assert.Empty(Directory.GetFiles(tmp, "*.jpg"));
        }

        [Fact]
        public void LineItem_ClearTextKeepsOnlyPlainCharacters()
        {
            // Colon, exclamation mark and parentheses are dropped, while the decimal comma and the
            // Polish letter stay, with single spaces between words.
            var line = new LineItem("Razem: 12,50 zł! (brutto)", 0, 0, 1);
            Assert.Equal("Razem 12,50 zł brutto", line.ClearText);
        }
    }
}
