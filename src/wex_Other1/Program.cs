/*
 * Entry point whose Main and Hi are both empty, so running it does nothing.
 */
using Openlab.Utils.Html;
using HouseClient;
using System.Web;

namespace wex_Other1
{
    public class Program
    {
        static void Main(string[] args)
        {
        }

        public static void Hi()
        { }
    }
}
