/*
 * Turns a request object into the envelope sent to the server. The object is serialized, encrypted
 * with the configured key and signed. The envelope carries request_type and dsn in the clear, next
 * to the ciphertext and the signature.
 */
using com.sprite.fenrelio.data;
using com.sprite.fenrelio.oxm;
using System;
using System.Linq;
using System.Text;

namespace com.sprite.fenrelio.helper
{
    public class RequestBuilder
    {
        public static string BuildRequest(BasicRequest request)
        {
            //生成data字段
            String data = XmlSerializerUtils.Serialize<BasicRequest>(request);
            // The debug log receives the full unencrypted data, including every field set on the
            // request.
            LogHelper.Debug(typeof(RequestBuilder), data);
            //data加密
            AESHelper aesHelper = AESHelper.GetEncryptHelper();
            String cipherData = aesHelper.AESEncrypt(data);
            //计算signature签名
            String signature = DataHelper.md5(ClientData.Instance.PRIVATE_KEY + request.DSN + cipherData);
            StringBuilder sb = new StringBuilder();
            sb.Append("<request>");
            // RequestType and DSN are inserted without escaping, and a null RequestType yields an
            // empty element. The base64 data needs no escaping because its alphabet has no
            // XML-special characters.
            sb.Append("<request_type>" + request.RequestType + "</request_type>");
            sb.Append("<dsn>");
            sb.Append(request.DSN);
            sb.Append("</dsn>");
            sb.Append("<data>");
            sb.Append(cipherData);
            sb.Append("</data>");
            sb.Append("<signature>");
            sb.Append(signature);
            sb.Append("</signature>");
            sb.Append("</request>");
            return sb.ToString();
        }
    }
}
