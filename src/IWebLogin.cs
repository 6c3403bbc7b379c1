using System;
using System.Collections.Specialized;
using System.Text;

namespace Melvaren.Spider.Framework.Core
{
    /// <summary>
    /// 登录接口
    /// </summary>
    public interface IWebLogin
    {
        /// <summary>
        /// 登录
        /// </summary>
        WebLoginResult Login(Uri loginUrl, string method, Encoding requestEncoding, Encoding responseEncoding, NameValueCollection args);
    }
}
