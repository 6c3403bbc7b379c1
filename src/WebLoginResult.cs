/*
 * Holds an HTTP response together with its body, which is read to the end as text when the result
 * is built.
 */
using System.IO;
using System.Net;
using System.Text;

namespace Melvaren.Spider.Framework.Core
{
    /// <summary>
    /// 登录结果
    /// </summary>
    public class WebLoginResult
    {
        public WebLoginResult(HttpWebResponse response, Encoding encoding)
        {
            this.Response = response;
            // A null encoding falls back to UTF-8; disposing the reader closes the response
            // stream, so Content is the only copy of the body afterwards.
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding ?? Encoding.UTF8))
            {
                this.Content = reader.ReadToEnd();
            }
        }

        /// <summary>
        /// 响应
        /// </summary>
        public HttpWebResponse Response { get; private set; }

        /// <summary>
        /// 页面内容
        /// </summary>
        public string Content { get; private set; }
    }
}
