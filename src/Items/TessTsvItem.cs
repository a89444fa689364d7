/*
 * Maps one row of Tesseract's TSV output to properties by the header names it writes, such as
 * left, top, conf and text, for reading with CsvHelper.
 */
using System;
using CsvHelper.Configuration.Attributes;
using CsvHelper.Configuration;

namespace DalreFen.Core.Items
{
    public class TessTsvItem
    {
        [Name("level")]
        public int Level { get; set; }

        [Name("page_num")]
        public int PageNum { get; set; }

        [Name("block_num")]
        public int BlockNum { get; set; }

        [Name("par_num")]
        public int ParNum { get; set; }

        [Name("line_num")]
        public int LineNum { get; set; }

        [Name("word_num")]
        public int WordNum { get; set; }

        [Name("left")]
        public int Left { get; set; }

        [Name("top")]
        public int Top { get; set; }

        [Name("width")]
        public int Width { get; set; }

        [Name("height")]
        public int Height { get; set; }

        /// <summary>
        /// Rows that Tesseract writes for blocks, paragraphs and lines carry -1 here, and
        /// GetCsvRecords drops any row below 0.
        /// </summary>
        [Name("conf")]
        public double Conf { get; set; }

        [Name("text")]
        public string Text { get; set; } = String.Empty;

        /// <summary>
        /// Returns an empty string rather than null when Text is null.
        /// </summary>
        public override string ToString()
        {
            return this.Text ?? "";
        }
    }

    /// <summary>
    /// Maps only Level, by column index instead of header name.
    /// </summary>
    public class TessTsvItemMap : ClassMap<TessTsvItem>
    {
        public TessTsvItemMap()
        {
            Map(x => x.Level).Index(0, -1);
        }
    }
}
