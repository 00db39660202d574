using Openlab.Utils.Html;
using HouseClient;
using Openlab.Common.Addr;
using System.Web;
using Openlab.Common.Logging;
using Openlab.Utils.IO;
using HouseCommon.Utils;
using Openlab.Common.Spider;
using wex_Common;

namespace wex_Other1
{
    /// <summary>
    /// Main is empty; the program does nothing when run on its own.
    /// </summary>
    public class Program
    {
        static void Main(string[] args)
        {
        }

        public static void Hi()
        { }
    }
}
