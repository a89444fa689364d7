using DalreFen.Core.DocItems;
using DalreFen.Core.Events;
using DalreFen.Core.Items;
using System.Collections.Generic;
using System.Drawing;


namespace DalreFen.Core.Interfaces
{
    public interface IOcr
    {
        /// <summary>
        /// Czy dostepna opcja Multithread
        /// </summary>
        bool MultiThreadOcr { get; }
        /// <summary>
        /// Versja OCR (słownik Pdf czy Tesseract)
        /// </summary>
        OcrEngine VersionOCR { get; }

        /// <summary>
        /// Ilość wątków dostępna dla OCR
        /// </summary>
        int ThreadCount { get; set; }

        /// <summary>
        /// Tekst błędu
        /// </summary>
        string Error { get; }
        /// <summary>
        /// Katalog tymczasowy
        /// </summary>
        string TmpDir { get; set; }

        /// <summary>
        /// Inicjacja biblioteki OCR realizowana przed pierwszym 
        /// </summary>
        void Init();
        /// <summary>
        /// Recognize Image
        /// </summary>
        /// <param name="items">Elementy dokumentu do rozpoznania</param>
        /// <param name="p">Recognize type from images</param>
        /// <returns></returns>
        ResultsItem RecognizeImage(List<InvoiceItem> items, OcrParamFlag p);
        string GetTextResult(Image img);

        string GetTextResult(string img_file);
        /// <summary>
        /// Pobiera odczyt orientacji kartki 
        /// </summary>
        /// <param name="img">Obraz</param>
        /// <returns>Stopnie 0,90,180,270</returns>
        int GetImageRotate(Image img);

        int GetImageRotate(string image_path);

        event OcrEventHandler OcrEvent;
    }
}
