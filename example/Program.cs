/*
 * Runs one login from the command line: the first argument is the login URL, each later name=value
 * argument becomes a form field, and the status code, Set-Cookie header and page text are printed.
 */
using System;
using System.Collections.Specialized;
using System.Text;

namespace Melvaren.Spider.Framework.Core.Example
{
    /// <summary>
    /// 登录示例
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            NameValueCollection form = new NameValueCollection();
            for (int i = 1; i < args.Length; i++)
            {
                // Splitting at most once keeps any '=' inside the value, so a=b=c gives field a
                // with value b=c.
                string[] pair = args[i].Split('=', 2);
                form.Add(pair[0], pair[1]);
            }

            // Any form field switches the request to POST; with none it sends a GET.
            WebLoginResult result = new WebLogin().Login(new Uri(args[0]), 0 < form.Count ? "POST" : "GET", Encoding.UTF8, null, form);
            if (null == result)
            {
                Console.WriteLine("login failed");
                return;
            }

            Console.WriteLine((int)result.Response.StatusCode);
            Console.WriteLine(result.Response.Headers["Set-Cookie"]);
            Console.WriteLine(result.Content);
        }
    }
}
