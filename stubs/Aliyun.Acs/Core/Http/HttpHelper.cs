// 替身 (stand-in): 云 OpenAPI 客户端库的最小可用替代, 只含本项目调用的成员。
using System;
using System.IO;
using System.Net;
using Aliyun.Acs.Core.Exceptions;

namespace Aliyun.Acs.Core.Http
{
    public static class HttpHelper
    {
        /// <summary>
        /// HTTP GET (经由WebRequest, 所以http_proxy生效), 返回状态码和应答内容; 没有应答时抛出SDK.HttpError
        /// </summary>
        public static Tuple<int, string> Get(string url)
        {
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)WebRequest.Create(url).GetResponse();
            }
            catch (WebException e) when (e.Response is HttpWebResponse)
            {
                response = (HttpWebResponse)e.Response;
            }
            catch (WebException e)
            {
                throw new ClientException("SDK.HttpError", e.Message);
            }
            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return Tuple.Create((int)response.StatusCode, reader.ReadToEnd());
            }
        }
    }
}
