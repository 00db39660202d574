// Stand-in for the outside Openlab.Utils.Html library, which can't be had. It offers the small
// HTML DOM that the spiders and page parsers call, and hands the parsing on to HtmlAgilityPack.
using System;
using System.Collections.Generic;
using Hap = HtmlAgilityPack;

namespace Openlab.Utils.Html
{
    /// <summary>
    /// A parsed HTML page. Each element of the page has exactly one HtmlElement, so two lookups that
    /// reach the same element give the same object.
    /// </summary>
    public class HtmlDocument
    {
        private readonly string _html;
        private readonly List<HtmlElement> _allElements = new List<HtmlElement>();
        private readonly Dictionary<Hap.HtmlNode, HtmlElement> _elements = new Dictionary<Hap.HtmlNode, HtmlElement>();

        private HtmlDocument(string html)
        {
            _html = html ?? string.Empty;
            Hap.HtmlDocument doc = new Hap.HtmlDocument();
            doc.LoadHtml(_html);
            foreach (Hap.HtmlNode node in doc.DocumentNode.Descendants())
            {
                if (node.NodeType == Hap.HtmlNodeType.Element)
                {
                    HtmlElement element = new HtmlElement(this, node);
                    _allElements.Add(element);
                    _elements.Add(node, element);
                }
            }
        }

        /// <summary>
        /// Parses a page; null is taken as an empty page.
        /// </summary>
        public static HtmlDocument Create(string html)
        {
            return new HtmlDocument(html);
        }

        /// <summary>
        /// The page's source text as it was given to Create.
        /// </summary>
        public string HTML
        {
            get { return _html; }
        }

        /// <summary>
        /// Every element of the page, in document order.
        /// </summary>
        public List<HtmlElement> AllElements
        {
            get { return new List<HtmlElement>(_allElements); }
        }

        /// <summary>
        /// The elements with this tag name (any case), in document order.
        /// </summary>
        public List<HtmlElement> GetElementsByTagName(string tag)
        {
            List<HtmlElement> result = new List<HtmlElement>();
            foreach (HtmlElement element in _allElements)
            {
                if (string.Equals(element.Name, tag, StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(element);
                }
            }
            return result;
        }

        /// <summary>
        /// The first element, in document order, whose id equals id; null when there is none.
        /// </summary>
        public HtmlElement GetElementById(string id)
        {
            foreach (HtmlElement element in _allElements)
            {
                if (string.Equals(element.Id, id, StringComparison.Ordinal))
                {
                    return element;
                }
            }
            return null;
        }

        internal HtmlElement Wrap(Hap.HtmlNode node)
        {
            HtmlElement element;
            return _elements.TryGetValue(node, out element) ? element : null;
        }
    }

    /// <summary>
    /// One element of an HtmlDocument.
    /// </summary>
    public class HtmlElement
    {
        private readonly HtmlDocument _document;
        private readonly Hap.HtmlNode _node;
        private int _outerEnd = -1;

        internal HtmlElement(HtmlDocument document, Hap.HtmlNode node)
        {
            _document = document;
            _node = node;
        }

        /// <summary>
        /// The element's text: its tags gone and its entities decoded.
        /// </summary>
        public string Text
        {
            get { return Hap.HtmlEntity.DeEntitize(_node.InnerText); }
        }

        /// <summary>
        /// The element's outer markup exactly as the page wrote it (a piece of the page's source
        /// text, never a re-serialisation): from its start tag up to its end tag, or, when the page
        /// leaves it unclosed, up to the end of its last child.
        /// </summary>
        public string HTML
        {
            get
            {
                int start = _node.OuterStartIndex;
                return _document.HTML.Substring(start, OuterEnd - start);
            }
        }

        /// <summary>
        /// The class attribute; empty when absent.
        /// </summary>
        public string CssClass
        {
            get { return GetAttributeString("class", string.Empty); }
        }

        /// <summary>
        /// The tag name, in lower case.
        /// </summary>
        public string Name
        {
            get { return _node.Name.ToLowerInvariant(); }
        }

        /// <summary>
        /// The id attribute; empty when absent.
        /// </summary>
        public string Id
        {
            get { return GetAttributeString("id", string.Empty); }
        }

        /// <summary>
        /// The value of the attribute name (any case), entities decoded; defaultValue when the
        /// element has no such attribute.
        /// </summary>
        public string GetAttributeString(string name, string defaultValue)
        {
            Hap.HtmlAttribute attribute = name == null ? null : _node.Attributes[name];
            if (attribute == null)
            {
                return defaultValue;
            }
            return Hap.HtmlEntity.DeEntitize(attribute.Value ?? string.Empty);
        }

        /// <summary>
        /// The descendants with this tag name (any case), in document order.
        /// </summary>
        public List<HtmlElement> GetElementsByTagName(string tag)
        {
            List<HtmlElement> result = new List<HtmlElement>();
            foreach (Hap.HtmlNode node in _node.Descendants())
            {
                if (node.NodeType == Hap.HtmlNodeType.Element
                    && string.Equals(node.Name, tag, StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(_document.Wrap(node));
                }
            }
            return result;
        }

        /// <summary>
        /// Where the element's markup ends in the page's source text. HtmlAgilityPack's own outer
        /// length can't be used: it is wrong for elements the page leaves unclosed (li, td, p...)
        /// and can fall one short on a start tag.
        /// </summary>
        private int OuterEnd
        {
            get
            {
                if (_outerEnd < 0)
                {
                    _outerEnd = FindOuterEnd();
                }
                return _outerEnd;
            }
        }

        private int FindOuterEnd()
        {
            string html = _document.HTML;
            int start = _node.OuterStartIndex;
            Hap.HtmlNode endNode = _node.EndNode;

            // A matching end tag that the page wrote.
            if (endNode != null && endNode != _node && endNode.OuterStartIndex > start
                && string.CompareOrdinal(html, endNode.OuterStartIndex, "</", 0, 2) == 0)
            {
                int close = html.IndexOf('>', endNode.OuterStartIndex);
                return close < 0 ? html.Length : close + 1;
            }

            // Void, self-closed (<br/>), closed by the page implicitly (<li>, <td>, <p>...) or never
            // closed: up to the end of the last child, or of the start tag when there is no child.
            Hap.HtmlNode last = _node.LastChild;
            if (last == null)
            {
                return EndOfStartTag(html, start);
            }
            if (last.NodeType == Hap.HtmlNodeType.Element)
            {
                return _document.Wrap(last).OuterEnd;
            }
            return Math.Min(html.Length, last.OuterStartIndex + last.OuterLength);
        }

        /// <summary>
        /// The index just past the "&gt;" that ends the start tag at start, skipping quoted values.
        /// </summary>
        private static int EndOfStartTag(string html, int start)
        {
            char quote = '\0';
            for (int i = start + 1; i < html.Length; i++)
            {
                char c = html[i];
                if (quote != '\0')
                {
                    if (c == quote)
                    {
                        quote = '\0';
                    }
                }
                else if (c == '"' || c == '\'')
                {
                    quote = c;
                }
                else if (c == '>')
                {
                    return i + 1;
                }
            }
            return html.Length;
        }
    }
}
