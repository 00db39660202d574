// Stand-in for the outside Openlab.Win.Forms library, which can't be had. It offers the lookups
// over the WinForms browser DOM (System.Windows.Forms.HtmlDocument) that SoufangSpiderForBrowser
// calls.
using System;
using System.Windows.Forms;

namespace Openlab.Win.Forms
{
    /// <summary>
    /// Lookups over the DOM of a WinForms WebBrowser.
    /// </summary>
    public static class DotNetHtmlHelper
    {
        /// <summary>
        /// The first element of the page, in document order, with this tag whose class attribute
        /// equals cls. On no match element is set to null and false is returned.
        /// </summary>
        public static bool TryGetTopElementByClass(HtmlDocument doc, string tag, string cls, ref HtmlElement element)
        {
            element = doc == null ? null : FirstByClass(doc.GetElementsByTagName(tag), cls);
            return element != null;
        }

        /// <summary>
        /// The first descendant of parent, in document order, with this tag whose class attribute
        /// equals cls. On no match element is set to null and false is returned.
        /// </summary>
        public static bool TryGetTopElementByClass(HtmlElement parent, string tag, string cls, ref HtmlElement element)
        {
            element = parent == null ? null : FirstByClass(parent.GetElementsByTagName(tag), cls);
            return element != null;
        }

        private static HtmlElement FirstByClass(HtmlElementCollection elements, string cls)
        {
            if (elements == null)
            {
                return null;
            }
            foreach (HtmlElement candidate in elements)
            {
                // The WinForms DOM gives the class attribute under its DOM property name.
                if (string.Equals(candidate.GetAttribute("className"), cls, StringComparison.Ordinal))
                {
                    return candidate;
                }
            }
            return null;
        }
    }
}
