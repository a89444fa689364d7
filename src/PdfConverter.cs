/*
 * Renders every page of a PDF into temporary JPEG files and prepares each one for OCR. Init must
 * run first: it reads all pages as monochrome at the given density, then shrinks, grays and saves
 * each page, optionally straightens it using the OCR engine, and records one InvoiceItem per page.
 * DoConvert, or DoConvertTask on a pool thread, then writes an enhanced copy of each page with the
 * chosen filter and stores any failure in Error instead of throwing. Written files are tracked so
 * that DeleteImages and Dispose can remove them.
 */
using ImageMagick;
using DalreFen.Core.Items;
using DalreFen.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DalreFen.Core.TextCleaner;
using ImageMagick.FredsScripts;

namespace DalreFen.Core
{
    public class PdfConverter : IDisposable
    {
        /// <summary>
        /// Rodzaj filtrowania
        /// </summary>
        public RodzajFiltrowaniaImg RodzajFiltrowania { get; set; } = RodzajFiltrowaniaImg.MagickNET;
        /// <summary>
        /// Result
        /// </summary>
        public PdfConvertResult PdfConvertResult { get; private set; } = new PdfConvertResult();

        /// <summary>
        /// DPI
        /// </summary>
        public int Dpi { get; set; } = 300;

        /// <summary>
        /// Set only by DoConvert when conversion throws; PdfConvertResult.Ok tells whether the last
        /// run succeeded.
        /// </summary>
        public Exception Error { get; private set; }

        /// <summary>
        /// Shared by every read: the density in both axes equals dpi, with monochrome and Zip
        /// compression.
        /// </summary>
        private MagickReadSettings settings;

        private MagickImageCollection images = null;

        public string TmpDir { get; private set; } = string.Empty;

        /// <summary>
        /// Degrees reported by the OCR engine for the current page, copied into that page's
        /// InvoiceItem Rotate.
        /// </summary>
        private int pageRotate = 0;

        private string file = string.Empty;

        private IOcr ocr = null;


        private List<string> allFiles = new List<string>();

        /// <summary>
        /// Konwerter
        /// </summary>
        public PdfConverter(string  file, int dpi, IOcr ocr)
        {
            this.ocr = ocr;

            this.file = file;

            this.Dpi = dpi;

            settings = new MagickReadSettings();
            settings.Density = new Density(dpi, dpi);

            settings.UseMonochrome = true;

            settings.Compression = CompressionMethod.Zip;


            images = new MagickImageCollection();
        }


        public PdfConverter(string file, int dpi) : this(file, dpi, null) { }


        /// <summary>
        /// Konwersja
        /// </summary>
        public void Init(string tmpDir, params Languages[] langs)
        {
            // The directory must exist before reading, because ImageMagick is pointed there for
            // its scratch files.
            InitTmpDir(tmpDir);
            images.Read(file, settings);
            int i = 1;
            PdfConvertResult.InvoiceItems.Clear();
            foreach (IMagickImage image in images)
            {
                image.Quality = 99;

                // An A4 page at 300 dpi is about 2480x3508, so it just exceeds 3500 and is scaled
                // to roughly 2474x3500.
                image.ScaleImage(3500);

                image.Grayscale();
               

                string temp_image = TmpFile("_clear");
                image.WriteAsync(temp_image, MagickFormat.Jpg).Wait();

                // Rotation is detected from the saved file and the rotated image overwrites it;
                // Width and Height are read afterwards, so a 90 degree turn swaps them.
                RotateImage(temp_image, image, MagickFormat.Jpg);

                PdfConvertResult.InvoiceItems.Add(
                    new InvoiceItem(temp_image, this.file, langs)
                    {
                        Width = (int)image.Width,
                        Height = (int)image.Height,
                        Rotate = pageRotate,
                        PageNumber = i
                    });

                i++;
                // Each page is disposed once its file is written, and the collection after the
                // loop, so later steps work only from the saved files.
                image.Dispose();

            }
            images.Dispose();
        }

        /// <summary>
        /// Inicjalicacja katalogów tymczasowych
        /// </summary>
        private void InitTmpDir(string tmpDir)
        {
            TmpDir = tmpDir;
            Directory.CreateDirectory(TmpDir);
            // Caps ImageMagick at 80 percent of total memory; this limit and the temp directory
            // are process-wide settings.
            ResourceLimits.LimitMemory(new Percentage(80));
            MagickNET.SetTempDirectory(TmpDir);
        }

        /// <summary>
        /// Pierwsza strona w pliku
        /// </summary>
        public string GetFirstPage(string tmpDir)
        {
            InitTmpDir(tmpDir);
            images.Read(file, settings);
            string temp_image = TmpFile("_bc");
            images[0].Write(temp_image, MagickFormat.Jpg);

            allFiles.Add(temp_image);
            return temp_image;
        }

        /// <summary>
        /// Returns a page still held by the images collection, so it goes with that collection when
        /// the converter is disposed.
        /// </summary>
        public IMagickImage GetFirstPage1(string tmpDir)
        {
            InitTmpDir(tmpDir);
            images.Read(file, settings);
            return images[0];
        }


        public Task DoConvertTask()
        {
            return Task.Run(() =>
            {
                DoConvert();
            });
        }

        /// <summary>
        /// Dokonanie konwersji wszystkiego
        /// </summary>
        public void DoConvert()
        {
            try
            {
                foreach (var item in this.PdfConvertResult.InvoiceItems)
                {
                    // The page number is the name suffix, e.g. <guid>_2.jpg for page 2, while the
                    // input stays the cleaned image from Init.
                    item.ImagePath = TmpFile(string.Format("_{0}", item.PageNumber));

                    switch (this.RodzajFiltrowania)
                    {
                        case RodzajFiltrowaniaImg.MagickNET:
                            {
                                IMagickImage img = item.EnhanceImageQuality();
                                img.WriteAsync(item.ImagePath, MagickFormat.Jpg).Wait();
                                img.Dispose();
                                break;
                            }
                        case RodzajFiltrowaniaImg.OpenCV:
                            {
                                item.EnhanceImageQualityEmguCV(item.ImagePath);
                                break;
                            }
                    }

                    allFiles.Add(item.ImagePath);
                }
                // Reached only when every page finished; one failing page ends the loop, and Ok
                // becomes false for the whole document.
                PdfConvertResult.Ok = true;
            }
            catch (Exception ex)
            {
                Error = ex;
                PdfConvertResult.Ok = false;
            }


        }

        /// <summary>
        /// rotacja obrazka
        /// </summary>
        private void RotateImage(string tmpImg, IMagickImage mi, MagickFormat format)
        {
            // Without an engine nothing is detected and pageRotate keeps its last value, which
            // starts at 0.
            if (this.ocr == null) return;
            //przerkęcenie obrazka
            pageRotate = ocr.GetImageRotate(tmpImg);
            if (pageRotate > 0)
            {
                mi.Rotate(pageRotate);
                mi.Write(tmpImg, format);
            }
        }

        /// <summary>
        /// Usunięcie obrazków
        /// </summary>
        public void DeleteImages()
        {

            foreach (string item in allFiles)
                DeleteOneFile(item);

            // Cleaned images from Init are not in allFiles, so they are removed here through the
            // page items.
            foreach (var item in this.PdfConvertResult.InvoiceItems)
            {
                DeleteOneFile(item.ClearImagePath);
            }

            allFiles.Clear();
            this.PdfConvertResult.InvoiceItems.Clear();
        }

        private void DeleteOneFile(string file)
        {
            try
            {
                File.Delete(file);
            }
            catch
            {
                //nie ma potrzeby wyświetlania błędu, ponieważ usuwanie plików tymczasowych  nie ma znaczenia jest nie udane
            }
        }

        /// <summary>
        /// Nazwa pliku tymczasowego
        /// </summary>
        private string TmpFile(string suffix = "")
        {
            // A fresh GUID on every call keeps names unique even for the same suffix, e.g.
            // TmpDir/<guid>_clear.jpg.
            return Path.Combine(TmpDir, string.Format("{0}{1}.jpg", Guid.NewGuid(), suffix));
        }

        public void Dispose()
        {
            images?.Dispose();
            images = null;
            DeleteImages();
        }
    }


}
