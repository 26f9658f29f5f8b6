// Stand-in for the Google GData client library (Google.GData.Spreadsheets): spreadsheet, worksheet and list feeds, entries and queries.
using System;
using System.Collections.ObjectModel;
using System.IO;
using Google.GData.Client;

namespace Google.GData.Spreadsheets
{
    public static class GDataSpreadsheetsNameTable
    {
        /// <summary>The relation of a worksheet's link to its list feed (its rows).</summary>
        public const string ListRel = "http://schemas.google.com/spreadsheets/2006#listfeed";
    }

    /// <summary>The query for all spreadsheets of the account.</summary>
    public class SpreadsheetQuery : FeedQuery
    {
        public SpreadsheetQuery() { }
    }

    /// <summary>The query for the rows of one worksheet, addressed by its list-feed link.</summary>
    public class ListQuery : FeedQuery
    {
        public ListQuery(string baseUri) : base(baseUri) { }
    }

    public class SpreadsheetFeed : AtomFeed
    {
    }

    public class WorksheetFeed : AtomFeed
    {
    }

    public class ListFeed : AtomFeed
    {
    }

    /// <summary>A spreadsheet: a folder, titled by its name.</summary>
    public class SpreadsheetEntry : AtomEntry
    {
        private readonly string _folder;

        internal SpreadsheetEntry(string folder)
        {
            _folder = folder;
            Title.Text = Path.GetFileName(folder);
        }

        /// <summary>Its worksheets, one per .csv file of the folder, sorted by title.</summary>
        public WorksheetFeed Worksheets
        {
            get
            {
                var feed = new WorksheetFeed();
                string[] files = Directory.GetFiles(_folder, "*.csv");
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    feed.Entries.Add(new WorksheetEntry(file));
                }
                return feed;
            }
        }
    }

    /// <summary>A worksheet: a .csv file, titled by its name without the extension.</summary>
    public class WorksheetEntry : AtomEntry
    {
        internal WorksheetEntry(string file)
        {
            Title.Text = Path.GetFileNameWithoutExtension(file);
            Links.Add(new AtomLink(GDataSpreadsheetsNameTable.ListRel, "application/atom+xml", file));
        }
    }

    /// <summary>One row of a worksheet below its header row.</summary>
    public class ListEntry : AtomEntry
    {
        private readonly CustomElementCollection _elements = new CustomElementCollection();

        /// <summary>The row's cells, in column order.</summary>
        public CustomElementCollection Elements
        {
            get { return _elements; }
        }

        /// <summary>One cell: its value.</summary>
        public class Custom
        {
            public string Value { get; set; }
        }

        public class CustomElementCollection : Collection<Custom>
        {
        }
    }
}
