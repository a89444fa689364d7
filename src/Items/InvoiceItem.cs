/*
 * Describes one page image to send to OCR, together with its source PDF name, languages, page
 * number, size and rotation. ImageToOcr returns ClearImagePath when OcrBaseImage is true and
 * ImagePath otherwise, so callers switch the OCR source with that flag alone.
 */
using DalreFen.Core.Items;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalreFen.Core.Items
{
    public class InvoiceItem
    {
        public int PsmType { get; set; } = 3; 

        public int OemType { get; set; } = 3;

        public string ClearImageStr { get; set; }

        public string ImageToOcr { get => this.OcrBaseImage ? ClearImagePath : ImagePath; }

        public bool OcrBaseImage { get; set; } = false;

        public System.Drawing.Image Image { get; } = null;

        public string ImagePath { get; set; } = String.Empty;

        public string ClearImagePath { get; set; } = String.Empty;

        public int Height { get; set; } = 0;

        public int Width { get; set; } = 0;

        public int Rotate { get; set; } = 0;

        public string PdfFileName { get; } = String.Empty;

        public List<Languages> Langs { get; } = null;

        public int PageNumber { get; set; } = 0;


        public InvoiceItem(System.Drawing.Image _image, string file_name, params Languages[] langs)
        {
            this.Image = _image;
            this.PdfFileName = file_name;
            this.Langs = langs.ToList();
        }

        public InvoiceItem(string clearImagePath, string pdf_file_name, params Languages[] langs)
        {
            this.PdfFileName = pdf_file_name;
            this.ClearImagePath = clearImagePath;

            // langs is null only when a caller passes null explicitly, and then Polish is used; a
            // call with no languages gets an empty array, so Langs stays empty.
            if (langs == null)
            {
                this.Langs = new List<Languages>();
                this.Langs.Add(Languages.POLSKI);
            }
            else
                this.Langs = langs.ToList();
        }
    }
}
