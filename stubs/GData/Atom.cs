// Stand-in for the Google GData client library (Google.GData.Client): Atom feeds, entries, titles and links.
using System.Collections.ObjectModel;

namespace Google.GData.Client
{
    /// <summary>The text of an Atom construct such as an entry's title.</summary>
    public class AtomTextConstruct
    {
        public AtomTextConstruct() { }

        public string Text { get; set; }
    }

    /// <summary>A link of an entry: its relation, media type and address.</summary>
    public class AtomLink
    {
        public AtomLink(string rel, string type, string href)
        {
            Rel = rel;
            Type = type;
            HRef = href;
        }

        public string Rel { get; set; }
        public string Type { get; set; }
        public string HRef { get; set; }
    }

    public class AtomLinkCollection : Collection<AtomLink>
    {
        /// <summary>
        /// The first link with the given relation and, unless <paramref name="type"/> is null, the
        /// given media type; null when there is none.
        /// </summary>
        public AtomLink FindService(string relation, string type)
        {
            foreach (AtomLink link in this)
            {
                if (link.Rel == relation && (type == null || link.Type == type))
                {
                    return link;
                }
            }
            return null;
        }
    }

    /// <summary>One entry of a feed.</summary>
    public class AtomEntry
    {
        private readonly AtomLinkCollection _links = new AtomLinkCollection();

        public AtomTextConstruct Title { get; set; } = new AtomTextConstruct();

        public AtomLinkCollection Links
        {
            get { return _links; }
        }
    }

    public class AtomEntryCollection : Collection<AtomEntry>
    {
    }

    /// <summary>A feed: a list of entries.</summary>
    public class AtomFeed
    {
        private readonly AtomEntryCollection _entries = new AtomEntryCollection();

        public AtomEntryCollection Entries
        {
            get { return _entries; }
        }
    }

    /// <summary>A query addressing a feed.</summary>
    public class FeedQuery
    {
        public FeedQuery() { }

        public FeedQuery(string baseUri)
        {
            BaseAddress = baseUri;
        }

        public string BaseAddress { get; set; }
    }
}
