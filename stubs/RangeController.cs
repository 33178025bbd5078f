/*
 * Stand-in for the host spreadsheet behind the wizards (Talrotro.OfficeTools.UIProcess
 * RangeController): reads the cells of one sheet kept in a plain CSV file and returns the values
 * of a range given in A1 notation, row by row.
 */
namespace Talrotro.OfficeTools.UIProcess
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.RegularExpressions;

    public class RangeController
    {
        private static readonly Regex RANGE = new Regex(@"^\s*([A-Za-z]+)(\d+)(?::([A-Za-z]+)(\d+))?\s*$");
        private readonly string _sheetFile;

        /// <param name="sheetFile">The CSV file that holds the sheet, one row a line.</param>
        public RangeController(string sheetFile)
        {
            _sheetFile = sheetFile;
        }

        /// <summary>
        /// The values of the range's cells, row by row; an empty cell gives an empty string.
        /// Throws ArgumentException for an address that is not a range.
        /// </summary>
        /// <param name="viewName">The wizard view that asks; the sheet is the same for all.</param>
        public string[] GetRangeValues(string viewName, string range)
        {
            Match m = RANGE.Match(range ?? string.Empty);
            if (!m.Success)
                throw new ArgumentException("Not a range: " + range);
            int col1 = ColumnIndex(m.Groups[1].Value), row1 = int.Parse(m.Groups[2].Value) - 1;
            int col2 = m.Groups[3].Success ? ColumnIndex(m.Groups[3].Value) : col1;
            int row2 = m.Groups[4].Success ? int.Parse(m.Groups[4].Value) - 1 : row1;
            if (row1 < 0 || row2 < 0)
                throw new ArgumentException("Not a range: " + range);

            string[] lines = File.ReadAllLines(_sheetFile);
            var values = new List<string>();
            for (int row = Math.Min(row1, row2); row <= Math.Max(row1, row2); row++)
            {
                string[] cells = row < lines.Length ? lines[row].Split(',') : new string[0];
                for (int col = Math.Min(col1, col2); col <= Math.Max(col1, col2); col++)
                    values.Add(col < cells.Length ? cells[col].Trim() : string.Empty);
            }
            return values.ToArray();
        }

        private static int ColumnIndex(string letters)
        {
            int index = 0;
            foreach (char c in letters.ToUpperInvariant())
                index = index * 26 + (c - 'A' + 1);
            return index - 1;
        }
    }
}
