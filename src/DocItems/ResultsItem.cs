using System;
using System.Collections.Generic;
using System.Linq;

namespace DalreFen.Core.DocItems
{
    /// <summary>
    /// Jedna linia tekstu ze wszystkimi elementami dodatkowymi WordItem
    /// </summary>
    public class LineItem: ICloneable
    {
        /// <summary>
        /// Tekst lini
        /// </summary>
        public string Text {

            get {
                return text.Replace("//", "/").Replace(" / ", "/").Replace(" /", "/").Replace("/ ", "/");
            }
            set
            {
                this.text = value;
            }
        
        }

        /// <summary>
        /// Tekst z zamianą często mylonych znaków
        /// </summary>
        public string TextRepear => text.Replace("O", "0").Replace("Q", "0").Replace("S", "5").Replace(" l ", "/");


        /// <summary>
        /// Tekst Zwraca czyste znaki alfanumeryczne i kropkę, przecinek i ukośnik
        /// </summary>
        public string ClearText => Functions.GetClearText(this.text).Replace("  "," ");

        /// <summary>
        /// Numer kolejny lini w tabeli wszytkich lini
        /// </summary>
        public int LineNumer { get; set; }

        /// <summary>
        /// Numer kolejny WordItem w Liniach
        /// </summary>
        public int BlockNumber { get; }

        /// <summary>
        /// Id Lini strona-blok-linia tekstu
        /// </summary>
        public string LineId => $"{PageNumber}_{BlockNumber}_{LineNumer}";

        /// <summary>
        /// lista wszytkich WordItem (wyrazów względem pliku tekstowego)
        /// </summary>

        public List<WordItem> Words { get; set; } = new List<WordItem>();

        /// <summary>
        /// Pozycja Y w pliku Pdf
        /// </summary>
        public int PozY { get; set; } = 0;

        /// <summary>
        /// Zwraca złączone Words
        /// </summary>
        public string TextFromWords => string.Join(" ", Words.Select(x => x.Text));

        private string text = string.Empty;

        public LineItem()
        { 
        } 
        /// <summary>
        /// Opisuje wiersz z pliku tekstowego 
        /// </summary>
        /// <param name="text">Tekst</param>
        /// <param name="line_number">Numer w ROZPOZNANYM TEKŚCIE</param>
        /// <param name="page_number">Numer Strony</param>
        /// <param name="block_number">Numer Bloku</param>
        public LineItem(string text, int line_number, int block_number,int page_number)
        {
            this.text = text.Replace(" / ", "/");
            this.LineNumer = line_number;
            this.BlockNumber = block_number;
            this.BaseText = text;
            this.PageNumber = page_number;
        }
        public LineItem(string text, string base_text, int line_number,  int block_number, List<WordItem> words, int page_number)
        {
            this.text = text.Replace(" / ", "/");
            this.LineNumer = line_number;
            this.BlockNumber = block_number;
            this.Words = words;
            this.BaseText = base_text;
            PageNumber = page_number;  
        }
        /// <summary>
        /// Oryginalny tekst rozpoznany przez OCR (kopia Text)
        /// </summary>
        public string BaseText { get; } = string.Empty;
        /// <summary>
        /// Numer strony w PDF
        /// </summary>
        public int PageNumber { get; set; } = 0;


        public void AddWord(WordItem w)
        {
            this.Words.Add(w);
            this.Words = this.Words.OrderBy(x => x.X).ToList<WordItem>();
             this.text = string.Join(" ",Words.Select(v=>v.Text));
        }

        public override string ToString()
        {
            return this.LineId +"|"+ this.text;
        }

        public object Clone()
        {
            var clone = (LineItem)this.MemberwiseClone();
            clone.Words = new List<WordItem>(this.Words);
            return clone;
        }
    }
    /// <summary>
    /// Wynik rozpoznania pliku 
    /// </summary>
    public class ResultsItem
    {
        /// <summary>
        /// Silnik użyty do OCR
        /// </summary>
        public OcrEngine OcrEngine { get; set; }
        
        /// <summary>
        /// Jakość realizacji zapamietana dla tego zdjącia
        /// </summary>
        public decimal Quality => QualityCalc();
        
        /// <summary>
        /// Odcytane lini względem pliku tekstowego
        /// </summary>
        public List<LineItem> Lines { get; set; } = null;
        
        /// <summary>
        /// Czysty odczyt jako samo tekst
        /// </summary>
        public string TxtRazem { get; set; } = string.Empty;
        /// <summary>
        /// Szerokość w punktach
        /// </summary>
        public int Width { get; set; } = 0;

        /// <summary>
        /// Lista języków
        /// </summary>
        /// 
        public Languages[] Lang { get; set; }

        /// <summary>
        /// Czy wystąpił bład podczas rozpoznania
        /// </summary>
        public bool IsError { get; set; } = false;

        /// <summary>
        /// Treść błędu z rozpoznania 
        /// </summary>
        public string Error { get; set; } = string.Empty;

        /// <summary>
        /// Rezultat w postaci XML (Zależy od silnika OCR- taka będzie tylko XML z tesserakt_OcrEngine)
        /// </summary>
        public string XmlResult { get; set; } = string.Empty;

        public ResultsItem()
        {
            this.Lines = new List<LineItem>();
        }

        private decimal QualityCalc()
        {
            try
            {
                decimal result = 0;
                decimal ilosc = 0;
                double sum = 0;
                foreach (LineItem l in Lines)
                {
                    sum += l.Words.Sum(x => x.WordQuality);
                    ilosc += l.Words.Count;
                }
                if (ilosc > 0)
                    result = Convert.ToDecimal(sum) / ilosc;

                return result;

            }catch(Exception)
            {
                return 0;
            }
        }
     
    }
    /// <summary>
    /// Informacje o rozpoznanym tekście dla konkretnego wyrazu
    /// </summary>
    public class WordItem
    {
        public string Text { get; } = string.Empty;
        public int X { get; }
        public int Y { get; }
        public int Height { get; }
        public int Width { get; }
        /// <summary>
        /// Jakość odczytanego tekstu
        /// </summary>
        public double WordQuality { get; }
        /// <summary>
        /// Wielkość czcionki
        /// </summary>

        public int FontSize { get; }
        /// <summary>
        /// Styl czcionki
        /// </summary>
        public int FontStyle { get; }
        /// <summary>
        /// Numer lini jaka zdekodował OCR
        /// </summary>
        public int LiniaId { get; set; }
        /// <summary>
        /// Wysokość strony w pikselach
        /// </summary>
        public float PageHeight { get; set; } = 0;
        /// <summary>
        /// Szerokość strony w pikselach
        /// </summary>
        public float PageWidth { get; set; } = 0;
        /// <summary>
        /// Numer strony w OCR
        /// </summary>
        public int PageNumber { get; set; } = 0;

        /// <summary>
        /// odczyt stopni orientacji strony
        /// </summary>
        public int PageRotate { get; set; } = 0;
        public WordItem( string text, int x, int y, int height, int width, double word_quality, int font_size, int font_style, int line_id,float page_width, float page_height,int page_number,int page_rotate)
        {
            this.Text= text;
            this.X= x;
            this.Y= y;
            this.Height= height;
            this.Width= width;
            this.WordQuality= word_quality;
            this.FontSize = font_size;
            this.FontStyle= font_style;
            this.LiniaId= line_id;
            this.PageWidth = page_width;
            this.PageHeight = page_height;
            this.PageNumber = page_number;
            this.PageRotate= page_rotate;
        }

        public override string ToString()
        {
            return $"{this.LiniaId}[{this.X},{this.Y}]| {this.Text}";
        }
    }
}
