using System;
using System.Collections.Generic;
using HtmlElement = Openlab.Utils.Html.HtmlElement;
using HtmlDocument = Openlab.Utils.Html.HtmlDocument;

namespace HouseClient
{
    /// <summary>
    /// Element lookups over the Openlab HTML DOM. Every lookup gives its result through a ref
    /// argument and, when nothing matches, returns false and sets that argument to null.
    /// </summary>
    public static class OpenlabHtmlHelper
    {
        /// <summary>
        /// The first element of the page, in document order, with this tag (any case) that matches
        /// value by mode.
        /// </summary>
        public static bool TryGetHtmlElement(this HtmlDocument doc, TryGetHEByTagEnum mode, string tagName, string value, ref HtmlElement element)
        {
            return TryGetFirstMatch(doc == null ? null : doc.GetElementsByTagName(tagName), mode, value, ref element);
        }

        /// <summary>
        /// The first descendant of parent, in document order, with this tag (any case) that matches
        /// value by mode.
        /// </summary>
        public static bool TryGetHtmlElement(this HtmlElement parent, TryGetHEByTagEnum mode, string tagName, string value, ref HtmlElement element)
        {
            return TryGetFirstMatch(parent == null ? null : parent.GetElementsByTagName(tagName), mode, value, ref element);
        }

        /// <summary>
        /// The top element with this tag inside parent: its first descendant with the tag, in
        /// document order, which no other element with the tag inside parent encloses (the first
        /// link of a table row, say, though the link sits in a cell).
        /// </summary>
        public static bool TryGetTopHtmlElement(this HtmlElement parent, string tagName, ref HtmlElement element)
        {
            return TryGetIndexHtmlElementByTagName(parent, tagName, 0, ref element);
        }

        /// <summary>
        /// The descendant of parent at this 0-based index among its descendants with the tag, in
        /// document order (index 2 is the third).
        /// </summary>
        public static bool TryGetIndexHtmlElementByTagName(HtmlElement parent, string tagName, int index, ref HtmlElement element)
        {
            List<HtmlElement> elements = parent == null ? null : parent.GetElementsByTagName(tagName);
            element = elements != null && index >= 0 && index < elements.Count ? elements[index] : null;
            return element != null;
        }

        private static bool TryGetFirstMatch(List<HtmlElement> candidates, TryGetHEByTagEnum mode, string value, ref HtmlElement element)
        {
            element = null;
            if (candidates == null || value == null)
            {
                return false;
            }
            foreach (HtmlElement candidate in candidates)
            {
                if (Matches(candidate, mode, value))
                {
                    element = candidate;
                    return true;
                }
            }
            return false;
        }

        private static bool Matches(HtmlElement candidate, TryGetHEByTagEnum mode, string value)
        {
            switch (mode)
            {
                case TryGetHEByTagEnum.Id:
                    return string.Equals(candidate.Id, value, StringComparison.Ordinal);
                case TryGetHEByTagEnum.IdContains:
                    return candidate.Id.IndexOf(value, StringComparison.Ordinal) >= 0;
                case TryGetHEByTagEnum.ClassContains:
                    return candidate.CssClass.IndexOf(value, StringComparison.Ordinal) >= 0;
                case TryGetHEByTagEnum.Attr:
                    return string.Equals(candidate.CssClass, value, StringComparison.Ordinal)
                        || string.Equals(candidate.Id, value, StringComparison.Ordinal);
                default:
                    return false;
            }
        }
    }
}
