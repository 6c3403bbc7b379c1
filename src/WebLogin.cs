/*
 * Sends one HTTP login request and wraps the response in a WebLoginResult. Login builds an
 * HttpWebRequest and asks three protected virtual hooks for a user agent, proxy and referer. The
 * base class returns null from each hook, so a subclass overrides them to supply values. A
 * form-encoded body is written only for POST with arguments, and an exception while getting the
 * response yields null rather than propagating.
 */
using System;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using System.Text;
using System.Collections.Specialized;

namespace Melvaren.Spider.Framework.Core
{
    /// <summary>
    /// 实现登录的类
    /// </summary>
    public class WebLogin : IWebLogin
    {
        public WebLogin()
        {
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="loginUrl">指定登录地址</param>
        /// <param name="method">指定请求类型</param>
        /// <param name="requestEncoding">指定请求编码</param>
        /// <param name="responseEncoding">指定响应的编码</param>
        /// <param name="args">请求内容</param>
        /// <returns></returns>
        public WebLoginResult Login(Uri loginUrl, string method, Encoding requestEncoding, Encoding responseEncoding, NameValueCollection args)
        {
            HttpWebRequest loginRequest = WebRequest.Create(loginUrl) as HttpWebRequest;
            string userAgent = this.GetUserAgent();
            // A null or empty hook result falls back to the fixed Firefox user agent string below.
            loginRequest.UserAgent = string.IsNullOrEmpty(userAgent)
                ? "Mozilla/5.0 (Windows; U; Windows NT 6.1; ru; rv:1.9.2.3) Gecko/20100401 Firefox/4.0 (.NET CLR 3.5.30729)"
                : userAgent;

            IWebProxy webProxy = this.GetWebProxy();
            if (null != webProxy)
            {
                loginRequest.Proxy = webProxy;
            }

            string referer = this.GetReferer();
            if (referer != null && "" != referer)
            {
                loginRequest.Referer = referer;
            }

            // The comparison is case-sensitive, so "post" or null args sends no body and leaves
            // Method at HttpWebRequest's default of GET.
            if ("POST" == method && null != args)
            {
                loginRequest.Method = method;
                // A null requestEncoding falls back to Encoding.Default for both the charset label
                // and the body bytes, keeping the two consistent.
                loginRequest.ContentType = string.Format("application/x-www-form-urlencoded;charset={0}", (requestEncoding ?? Encoding.Default).WebName);
                byte[] loginRequestData = SpiderBase.GetRequestData(args, requestEncoding ?? Encoding.Default);
                // ContentLength is set before GetRequestStream and equals the byte count written
                // next.
                loginRequest.ContentLength = loginRequestData.Length;
                using (Stream stream = loginRequest.GetRequestStream())
                {
                    stream.Write(loginRequestData, 0, loginRequestData.Length);
                }
            }

            // receive loginResponse
            HttpWebResponse loginResponse = null;
            try
            {
                loginResponse = loginRequest.GetResponse() as HttpWebResponse;
            }
            catch (Exception exception)
            {
                // Only interactive processes print the exception; either way the caller gets just
                // null.
                if (Environment.UserInteractive)
                {
                    Console.WriteLine(exception);
                }

                return null;
            }

            if (null == loginResponse)
            {
                return null;
            }

            // responseEncoding is passed on unchanged and may be null.
            return new WebLoginResult(loginResponse, responseEncoding);
        }

        /// <summary>
        /// 代理
        /// </summary>
        /// <returns></returns>
        protected virtual IWebProxy GetWebProxy()
        {
            // Null means Login keeps the request's default proxy.
            return null;
        }

        /// <summary>
        /// Referer
        /// </summary>
        /// <returns></returns>
        protected virtual string GetReferer()
        {
            return null;
        }

        /// <summary>
        /// UserAgent
        /// </summary>
        /// <returns></returns>
        protected virtual string GetUserAgent()
        {
            return null;
        }
    }
}
