/*
 * PdfPig's document builder writes the files; the lines in Pages are the texts and line counts the
 * other test classes assert.
 */
using System;
using System.IO;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace DalreFen.Core.Tests
{
    /// <summary>
    /// Makes the test PDFs in a fresh folder: two A4 pages of large Helvetica lines, or pages with no text.
    /// </summary>
    public static class TestPdf
    {
        /// <summary>
        /// Three lines on page one and two on page two make the five lines the engine tests expect.
        /// </summary>
        public static readonly string[][] Pages =
        {
            new[] { "Faktura VAT nr 12/2026", "Sprzedawca Firma Testowa", "Razem do zaplaty 1234,50 PLN" },
            new[] { "Strona druga faktury", "Termin platnosci 14 dni" },
        };

        public static string NewDir()
        {
            // A new GUID subfolder per call keeps tests from sharing files; nothing removes it.
            string dir = Path.Combine(Path.GetTempPath(), "dalrefen-tests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Make(string dir, bool withText = true)
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            foreach (var lines in Pages)
            {
                var page = builder.AddPage(PageSize.A4);
                // With withText false the loop never runs, yet the page is still added, giving two
                // blank A4 pages.
                for (int i = 0; withText && i < lines.Length; i++)
                    page.AddText(lines[i], 24, new PdfPoint(60, 750 - i * 60), font);
            }
            // A second call with the same folder and flag overwrites the earlier file.
            string file = Path.Combine(dir, withText ? "faktura.pdf" : "skan.pdf");
            File.WriteAllBytes(file, builder.Build());
            return file;
        }
    }
}
