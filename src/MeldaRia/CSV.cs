using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace MeldaRia
{
    /// <summary>
    /// Reads comma-separated text into rows of cells. Blank lines are skipped and cells are
    /// trimmed; a cell in double quotes may hold commas, and "" inside it is one quote.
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
                rows.Add(SplitLine(lines[i]));
            }
            return rows;
        }

        private static string[] SplitLine(string _line)
        {
            List<string> cells = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            for (int c = 0; c < _line.Length; c++)
            {
                char ch = _line[c];
                if (quoted && ch == '"' && c + 1 < _line.Length && _line[c + 1] == '"')
                {
                    cell.Append('"');
                    c++;
                }
                else if (ch == '"')
                {
                    quoted = !quoted;
                }
                else if (ch == ',' && !quoted)
                {
                    cells.Add(cell.ToString().Trim());
                    cell.Clear();
                }
                else
                {
                    cell.Append(ch);
                }
            }
            cells.Add(cell.ToString().Trim());
            return cells.ToArray();
        }
    }
}
