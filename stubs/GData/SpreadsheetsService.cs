// Stand-in for the Google GData client library (Google.GData.Spreadsheets): the spreadsheets service, reading spreadsheets from a folder of CSV files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Google.GData.Client;

namespace Google.GData.Spreadsheets
{
    /// <summary>
    /// Reads spreadsheets from the folder named by the environment variable BATTLESHIP_SHEETS_DIR
    /// (default: "spreadsheets" under the current directory): each sub-folder is a spreadsheet, each
    /// .csv file in it a worksheet; a worksheet's first row holds the column names and each later
    /// row is one ListEntry.
    /// </summary>
    public class SpreadsheetsService
    {
        public const string FolderVariable = "BATTLESHIP_SHEETS_DIR";

        public SpreadsheetsService(string applicationName)
        {
        }

        public IGDataRequestFactory RequestFactory { get; set; }

        /// <summary>All spreadsheets, sorted by title.</summary>
        public SpreadsheetFeed Query(SpreadsheetQuery query)
        {
            string root = Environment.GetEnvironmentVariable(FolderVariable);
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Directory.GetCurrentDirectory(), "spreadsheets");
            }
            if (!Directory.Exists(root))
            {
                throw new DirectoryNotFoundException("Spreadsheets folder not found: " + root
                    + " (set " + FolderVariable + ")");
            }

            string[] folders = Directory.GetDirectories(root);
            Array.Sort(folders, (a, b) => string.CompareOrdinal(Path.GetFileName(a), Path.GetFileName(b)));

            var feed = new SpreadsheetFeed();
            foreach (string folder in folders)
            {
                feed.Entries.Add(new SpreadsheetEntry(folder));
            }
            return feed;
        }

        /// <summary>The rows of the worksheet that the query's address (its .csv file) names.</summary>
        public ListFeed Query(ListQuery query)
        {
            if (query == null) throw new ArgumentNullException(nameof(query));
            string file = query.BaseAddress;
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                throw new FileNotFoundException("Worksheet not found: " + file, file);
            }

            List<List<string>> rows = ParseCsv(File.ReadAllText(file));
            var feed = new ListFeed();
            if (rows.Count == 0) return feed;

            for (int r = 1; r < rows.Count; r++)
            {
                List<string> cells = rows[r];
                var entry = new ListEntry();
                entry.Title.Text = cells.Count > 0 ? cells[0] : string.Empty;
                for (int c = 0; c < cells.Count; c++)
                {
                    entry.Elements.Add(new ListEntry.Custom
                    {
                        Value = cells[c]
                    });
                }
                feed.Entries.Add(entry);
            }
            return feed;
        }

        /// <summary>
        /// Splits CSV text into rows of fields. Quoted fields may hold commas, line breaks and doubled
        /// quotes; empty lines are skipped.
        /// </summary>
        private static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            bool lineHasContent = false;

            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quoted)
                {
                    if (ch == '"')
                    {
                        if (i + 1 < text.Length && text[i + 1] == '"')
                        {
                            field.Append('"');
                            i++;
                        }
                        else
                        {
                            quoted = false;
                        }
                    }
                    else
                    {
                        field.Append(ch);
                    }
                    continue;
                }

                if (ch == '"')
                {
                    quoted = true;
                    lineHasContent = true;
                }
                else if (ch == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    lineHasContent = true;
                }
                else if (ch == '\r' || ch == '\n')
                {
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    if (lineHasContent || field.Length > 0)
                    {
                        row.Add(field.ToString());
                        rows.Add(row);
                    }
                    row = new List<string>();
                    field.Clear();
                    lineHasContent = false;
                }
                else
                {
                    field.Append(ch);
                    lineHasContent = true;
                }
            }

            if (lineHasContent || field.Length > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
