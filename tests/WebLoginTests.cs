/*
 * Tests WebLogin against a one-shot local HttpListener that records the request it receives,
 * answers with a chosen status, a Set-Cookie header and the word Grüße in a chosen encoding, then
 * closes. Each test checks what reached the server through the request and body fields and what
 * came back in the WebLoginResult. A subclass that overrides the proxy, referer and user-agent
 * hooks checks that those values reach the request.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Melvaren.Spider.Framework.Core.Tests
{
    public class WebLoginTests
    {
        private HttpListenerRequest request;
        private string body;

        private Uri Serve(int status, Encoding encoding)
        {
            // Binding to port 0 lets the operating system pick a free port, which the HttpListener
            // then takes over once the probe stops.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(() =>
            {
                HttpListenerContext context = listener.GetContext();
                // These fields are set before the response is written, so they are filled in by
                // the time Login has the response.
                this.request = context.Request;
                // Latin-1 maps each byte to one character, so body matches the raw bytes sent.
                this.body = new StreamReader(this.request.InputStream, Encoding.Latin1).ReadToEnd();
                context.Response.StatusCode = status;
                context.Response.Headers.Add("Set-Cookie", "sid=1");
                byte[] page = encoding.GetBytes("Grüße");
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
                listener.Close();
            });
            return new Uri(prefix + "login");
        }

        [Fact]
        public void PostSendsFormAndReadsPage()
        {
            NameValueCollection args = new NameValueCollection { { "user", "é" } };
            WebLoginResult result = new WebLogin().Login(this.Serve(200, Encoding.Latin1), "POST", Encoding.Latin1, Encoding.Latin1, args);
            Assert.Equal("POST", this.request.HttpMethod);
            Assert.Equal("application/x-www-form-urlencoded;charset=iso-8859-1", this.request.ContentType);
            // é is byte E9 in Latin-1, so the form body is user=%e9.
            Assert.Equal("user=%e9", this.body);
            Assert.Equal(HttpStatusCode.OK, result.Response.StatusCode);
            Assert.Equal("sid=1", result.Response.Headers["Set-Cookie"]);
            Assert.Equal("Grüße", result.Content);
        }

        [Fact]
        public void OtherMethodGoesOutAsPlainGet()
        {
            NameValueCollection args = new NameValueCollection { { "user", "a" } };
            // The lowercase method is expected to go out as a GET with no body, and null encodings
            // still decode the UTF-8 page.
            Assert.Equal("Grüße", new WebLogin().Login(this.Serve(200, Encoding.UTF8), "post", null, null, args).Content);
            Assert.Equal("GET", this.request.HttpMethod);
            Assert.Equal("", this.body);
        }

        [Fact]
        public void ErrorStatusGivesNull()
        {
            Assert.Null(new WebLogin().Login(this.Serve(401, Encoding.UTF8), "GET", null, null, null));
        }

        [Fact]
        public void OverridesReachTheRequest()
        {
            // The listener serves as the proxy, so the request line carries the full URL and
            // RawUrl equals its absolute form.
            Uri proxy = this.Serve(200, Encoding.UTF8);
            Assert.NotNull(new CustomLogin { Proxy = proxy }.Login(proxy, "GET", null, null, null));
            Assert.Equal(proxy.AbsoluteUri, this.request.RawUrl);
            Assert.Equal("spider", this.request.UserAgent);
            Assert.Equal("http://site.test/", this.request.Headers["Referer"]);
        }

        [Fact]
        public void RequestDataEncodesEachPair()
        {
            NameValueCollection args = new NameValueCollection { { "a b", "&" }, { "n", "é" }, { "a b", "2" } };
            Assert.Equal("a+b=%26&a+b=2&n=%c3%a9", Encoding.UTF8.GetString(SpiderBase.GetRequestData(args, Encoding.UTF8)));
            Assert.Equal("a+b=%26&a+b=2&n=%e9", Encoding.Latin1.GetString(SpiderBase.GetRequestData(args, Encoding.Latin1)));
        }

        private class CustomLogin : WebLogin
        {
            public Uri Proxy { get; set; }

            protected override IWebProxy GetWebProxy()
            {
                return new WebProxy(this.Proxy);
            }

            protected override string GetReferer()
            {
                return "http://site.test/";
            }

            protected override string GetUserAgent()
            {
                return "spider";
            }
        }
    }
}
