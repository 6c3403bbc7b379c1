/*
 * Builds a URL-encoded form body from a NameValueCollection, percent-encoding names and values in
 * the given encoding and returning the text as bytes in that same encoding.
 */
using System.Collections.Specialized;
using System.Text;
using System.Web;

namespace Melvaren.Spider.Framework.Core
{
    /// <summary>
    /// 爬虫基类
    /// </summary>
    public class SpiderBase
    {
        /// <summary>
        /// 生成请求内容
        /// </summary>
        public static byte[] GetRequestData(NameValueCollection args, Encoding encoding)
        {
            StringBuilder builder = new StringBuilder();
            // Repeated names are grouped at their first position, so a b=&, n=é, a b=2 yields
            // a+b=%26&a+b=2&n=%c3%a9 in UTF-8; an empty collection gives an empty array.
            foreach (string name in args.AllKeys)
            {
                foreach (string value in args.GetValues(name))
                {
                    if (0 < builder.Length)
                    {
                        builder.Append('&');
                    }

                    builder.Append(HttpUtility.UrlEncode(name, encoding)).Append('=').Append(HttpUtility.UrlEncode(value, encoding));
                }
            }

            return encoding.GetBytes(builder.ToString());
        }
    }
}
