/*
 * Holds the items made from a PDF with a success flag; SetOctSource sets OcrBaseImage on all
 * items, choosing each one's OCR image path.
 */
using System.Collections.Generic;

namespace DalreFen.Core.Items
{
    public class PdfConvertResult
    {
        public void SetOctSource(bool baseImage)
        {
            InvoiceItems.ForEach(x => x.OcrBaseImage = baseImage);
        }

        public bool Ok { get; set; } = true;
        public List<InvoiceItem> InvoiceItems { get; set; } = new List<InvoiceItem>();

    }
}
