/*
 * Holds per-run OCR settings: whether a second page-reading thread runs, the image filtering
 * method and the recognition language, with MagickNET filtering and Polish as defaults.
 */
namespace DalreFen.Core
{
    public class OcrParams
    {
        public OcrParams(bool is_sale)
        {
            this.IsSale = is_sale;
        }
        /// <summary>
        /// Uruchominie 2 wątek do odczytu stron
        /// </summary>
        public bool SecondThread { get; set; } = true;
        /// <summary>
        /// Czy dotyczy paragonu
        /// </summary>
        public bool IsSale { get;  } = false;
        /// <summary>
        /// Parametry checkbox
        /// </summary>
        public bool CheckSkanStartStop { get; set; } = false;

        public RodzajFiltrowaniaImg RodzajFiltrowania { get; set; } = RodzajFiltrowaniaImg.MagickNET;

        public Languages Language { get; set; } = Languages.POLSKI;
    }
}
