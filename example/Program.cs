// The host's part: load wex_Other1, run a spider's crawl or one page parser, print what comes back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using HouseClient;
using HouseClient.WebInfoExtracter;
using HouseClient.WebInfoExtracter.Website;

static class Program
{
    const string Usage =
        "usage: example spider <SpiderClass> <Rent|Sell> [Keyword=...] [City=...] [Wymc=...]\n" +
        "       example page <ParserClass> <url> <html-file>";

    /// <summary>
    /// Returns 0 after a run and 2 when the arguments fit neither form. It also returns 2 when an
    /// ArgumentException is caught, such as an unknown class, a bad Name=value or enum text that
    /// Enum.Parse rejects; the message is printed before the usage text.
    /// </summary>
    static int Main(string[] args)
    {
        // UTF-8 without a byte order mark, so Chinese text prints correctly and the output does
        // not begin with a BOM.
        Console.OutputEncoding = new UTF8Encoding(false);
        try
        {
            // "spider" needs at least a class and a Rent/Sell word, while "page" needs exactly a
            // class, a URL and a file.
            if (args.Length >= 3 && args[0] == "spider") return RunSpider(args);
            if (args.Length == 4 && args[0] == "page") return RunPage(args[1], args[2], args[3]);
        }
        catch (ArgumentException e)
        {
            Console.Error.WriteLine(e.Message);
        }
        Console.Error.WriteLine(Usage);
        return 2;
    }

    // The classes live in namespace HouseClient.WebInfoExtracter.Website of the wex_Other1 assembly.
    static Type Find(string name)
    {
        // Type.GetType returns null rather than throwing for an unknown name, which is why the
        // null check turns it into an ArgumentException.
        Type type = typeof(Spider).Assembly.GetType("HouseClient.WebInfoExtracter.Website." + name);
        if (type == null) throw new ArgumentException("no class HouseClient.WebInfoExtracter.Website." + name);
        return type;
    }

    static int RunSpider(string[] args)
    {
        SpiderKey key = new SpiderKey();
        // The parse ignores case, so "rent" works as well as "Rent".
        key.SpiderType = (SpiderType)Enum.Parse(typeof(SpiderType), args[2], true);
        foreach (string arg in args.Skip(3))
        {
            int eq = arg.IndexOf('=');
            // eq > 0 rejects arguments with no '=' and ones that begin with '='. Only public
            // fields of SpiderKey can be set this way; properties cannot.
            FieldInfo field = eq > 0 ? typeof(SpiderKey).GetField(arg.Substring(0, eq)) : null;
            if (field == null) throw new ArgumentException("not Name=value with a SpiderKey field: " + arg);
            // Everything after the first '=' is the value, so "Keyword=a=b" sets "a=b".
            string value = arg.Substring(eq + 1);
            // Enum fields are parsed without regard to case; any other field is handed the raw
            // string.
            field.SetValue(key, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value, true) : value);
        }
        // The spider class needs a constructor that takes a SpiderKey, which CreateInstance picks
        // by the argument's type.
        Spider spider = (Spider)Activator.CreateInstance(Find(args[1]), key);
        List<RemindHouseInfo> infos = spider.GetInfos();
        foreach (RemindHouseInfo info in infos)
        {
            Console.WriteLine("PageURL: " + info.PageURL);
            Console.WriteLine("Title: " + info.Title);
            Console.WriteLine("PublishTime: " + info.PublishTime.ToString("yyyy-MM-dd HH:mm:ss"));
            if (info.HouseData == null) Console.WriteLine("HouseData: (none)");
            else PrintHouseData(info.HouseData, "  ");
            Console.WriteLine();
        }
        Console.WriteLine(infos.Count + " listing(s)");
        return 0;
    }

    // A context made the way AnjukeSpiderForBrowser.SetData makes one, handed to the parser's static GetData.
    static int RunPage(string name, string url, string file)
    {
        Type type = Find(name);
        string html = File.ReadAllText(file, Encoding.UTF8);
        HouseData data;
        // AnjukeSpiderForBrowser is itself a HouseData and fills its own fields through SetData,
        // so it is printed directly instead of going through a static GetData.
        if (type == typeof(AnjukeSpiderForBrowser))
        {
            AnjukeSpiderForBrowser anjuke = new AnjukeSpiderForBrowser();
            anjuke.SetData(url, html);
            data = anjuke;
        }
        else
        {
            // The match is exact: the method must be public and static, with parameters
            // (CollectContext, HouseData) in that order. A method with a ref parameter or a third
            // parameter is not found.
            MethodInfo getData = type.GetMethod("GetData", BindingFlags.Public | BindingFlags.Static, null,
                new[] { typeof(CollectContext), typeof(HouseData) }, null);
            if (getData == null) throw new ArgumentException(name + " has no static GetData(CollectContext, HouseData)");
            CollectContext context = new CollectContext();
            context.IsBrowser = true;
            context.PageUrl = url;
            context.Html = html;
            // The parser reads the parsed document, so it is built from the same html the context
            // holds.
            context.HtmlDocument = Openlab.Utils.Html.HtmlDocument.Create(context.Html);
            context.Encoding = Encoding.UTF8;
            data = new HouseData();
            // An exception thrown inside the parser arrives wrapped in a
            // TargetInvocationException, which Main does not catch.
            getData.Invoke(null, new object[] { context, data });
        }
        PrintHouseData(data, "");
        return 0;
    }

    static void PrintHouseData(HouseData data, string indent)
    {
        // Only the members declared on HouseData are listed, so fields added by a subclass such as
        // AnjukeSpiderForBrowser are not printed.
        foreach (MemberInfo member in Members(typeof(HouseData)))
            Console.WriteLine(indent + member.Name + ": " + Show(Value(member, data)));
    }

    static IEnumerable<MemberInfo> Members(Type type)
    {
        BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
        // Fields come first, then readable properties. Indexers are skipped because reading them
        // would need index arguments.
        return type.GetFields(flags).Cast<MemberInfo>()
            .Concat(type.GetProperties(flags).Where(p => p.CanRead && p.GetIndexParameters().Length == 0));
    }

    static object Value(MemberInfo member, object owner)
    {
        FieldInfo field = member as FieldInfo;
        return field != null ? field.GetValue(owner) : ((PropertyInfo)member).GetValue(owner, null);
    }

    // Strings on one line, lists as [a, b], nested parts as {Name=value, ...}.
    static string Show(object value)
    {
        if (value == null) return "(null)";
        string s = value as string;
        // Line breaks become a literal \n and carriage returns are dropped, so each member stays
        // on one output line.
        if (s != null) return s.Replace("\r", "").Replace("\n", "\\n");
        Type type = value.GetType();
        // Strings are handled above because a string is also IEnumerable and would otherwise print
        // as a list of characters.
        if (type.IsPrimitive || type.IsEnum || value is DateTime || value is decimal) return value.ToString();
        IEnumerable list = value as IEnumerable;
        // Each element goes back through Show, so RentData.HouseHave prints as [a, b] and a list
        // of HouseImage prints as [{Image=..., ImageType=View}].
        if (list != null) return "[" + string.Join(", ", list.Cast<object>().Select(Show)) + "]";
        // Any other object prints its public fields and properties recursively; a HouseFloor, for
        // example, prints as {ProFloor=6, FloorNum=18}.
        return "{" + string.Join(", ", Members(type).Select(m => m.Name + "=" + Show(Value(m, value)))) + "}";
    }
}
