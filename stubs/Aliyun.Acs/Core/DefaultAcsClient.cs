// 替身 (stand-in): 云 OpenAPI 客户端库的最小可用替代, 只含本项目调用的成员。
using System;
using System.Collections.Generic;
using Aliyun.Acs.Core.Exceptions;
using Aliyun.Acs.Core.Http;
using Aliyun.Acs.Core.Profile;
using Aliyun.Acs.Core.Reader;
using Aliyun.Acs.Core.Transform;
using Aliyun.Acs.Core.Utils;

namespace Aliyun.Acs.Core
{
    /// <summary>
    /// 以签名的HTTP GET调用OpenAPI (RPC签名v1), 把JSON应答交给请求解析
    /// </summary>
    public class DefaultAcsClient : IAcsClient
    {
        private readonly IClientProfile profile;

        public DefaultAcsClient(IClientProfile profile)
        {
            this.profile = profile;
        }

        public T GetAcsResponse<T>(RpcAcsRequest<T> request) where T : AcsResponse
        {
            SortedDictionary<string, string> parameters = new SortedDictionary<string, string>(StringComparer.Ordinal);
            parameters["Format"] = "JSON";
            parameters["Version"] = request.Version;
            parameters["AccessKeyId"] = profile.AccessKeyId;
            parameters["SignatureMethod"] = "HMAC-SHA1";
            parameters["Timestamp"] = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
            parameters["SignatureVersion"] = "1.0";
            parameters["SignatureNonce"] = Guid.NewGuid().ToString();
            parameters["Action"] = request.ActionName;
            parameters["RegionId"] = profile.RegionId;
            foreach (KeyValuePair<string, string> parameter in request.QueryParameters)
            {
                parameters[parameter.Key] = parameter.Value;
            }

            // In this stub, endpoints come only from AddEndpoint or the built host name; the real
            // client can also ask the location service about LocationProduct.
            string endpoint = DefaultProfile.GetEndpoint(profile.RegionId, request.LocationProduct ?? request.Product);
            // This stub always sends a plain HTTP GET, whereas the real client takes the protocol
            // and method from the request.
            Tuple<int, string> answer = HttpHelper.Get("http://" + endpoint + "/?" + SignatureHelper.SignedQuery(parameters, profile.AccessSecret));
            int status = answer.Item1;
            if (status >= 400)
            {
                Dictionary<string, string> error = JsonReader.Read(answer.Item2, "Error");
                error.TryGetValue("Error.Code", out string code);
                error.TryGetValue("Error.Message", out string message);
                if (status >= 500)
                {
                    throw new ServerException(code ?? status.ToString(), message ?? answer.Item2);
                }
                throw new ClientException(code ?? status.ToString(), message ?? answer.Item2);
            }
            return request.GetResponse(new UnmarshallerContext(JsonReader.Read(answer.Item2, request.ActionName)));
        }
    }
}
