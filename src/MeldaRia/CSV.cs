using System;
using System.Collections.Generic;
using UnityEngine;

namespace MeldaRia
{
    /// <summary>
    /// Reads comma-separated text into rows of cells. Blank lines are skipped and cells are
    /// trimmed; quoting is not supported.
    /// </summary>
    public static class CSV
    {
        public static List<string[]> PopulateFromCSV(TextAsset _file)
        {
            return PopulateFromCSV(_file.text, false);
        }

        /// <summary>
        /// With _hasHeader the first non-blank line (the column names) is left out.
        /// </summary>
        public static List<string[]> PopulateFromCSV(string _text, bool _hasHeader)
        {
            List<string[]> rows = new List<string[]>();
            string[] lines = (_text ?? string.Empty).Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None);
            bool skip = _hasHeader;
            for (int i = 0; i < lines.Length; i++)
            {
                if (string.IsNullOrWhiteSpace(lines[i]))
                {
                    continue;
                }
                if (skip)
                {
                    skip = false;
                    continue;
                }
                string[] cells = lines[i].Split(',');
                for (int j = 0; j < cells.Length; j++)
                {
                    cells[j] = cells[j].Trim();
                }
                rows.Add(cells);
            }
            return rows;
        }
    }
}
