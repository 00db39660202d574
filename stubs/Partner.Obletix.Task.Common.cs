// Stand-in for the outside Partner.Obletix.Task.Common library, which can't be had. Only the
// member that P5khouseSpiderForBrowser calls is here.
using System;
using System.Text;
using System.Web;

namespace Partner.Obletix.Task.Common
{
    /// <summary>
    /// The list-page task of the 5khouse site; only its URL helper is stood in for.
    /// </summary>
    public static class P5khouseListPageTaskPrototype
    {
        /// <summary>
        /// The district name that a listing URL carries in its "wymc" query value, URL-decoded:
        /// as UTF-8 when its bytes are valid UTF-8, otherwise as GB2312 (the sites' own encoding,
        /// e.g. "?wymc=%C0%B3%BB%A8%CB%BC"). Empty when the URL has no wymc value.
        /// </summary>
        public static string GetWymc(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }
            int query = url.IndexOf('?');
            if (query < 0)
            {
                return string.Empty;
            }
            int fragment = url.IndexOf('#', query);
            string queryText = fragment < 0 ? url.Substring(query + 1) : url.Substring(query + 1, fragment - query - 1);
            foreach (string pair in queryText.Split('&'))
            {
                int equals = pair.IndexOf('=');
                string key = equals < 0 ? pair : pair.Substring(0, equals);
                if (equals >= 0 && string.Equals(key, "wymc", StringComparison.OrdinalIgnoreCase))
                {
                    return Decode(pair.Substring(equals + 1));
                }
            }
            return string.Empty;
        }

        private static string Decode(string value)
        {
            byte[] bytes = HttpUtility.UrlDecodeToBytes(value);
            try
            {
                return new UTF8Encoding(false, true).GetString(bytes);
            }
            catch (DecoderFallbackException)
            {
                return HttpUtility.UrlDecode(value, Encoding.GetEncoding("gb2312"));
            }
        }
    }
}
