/*
 * Posts one request to the endpoint chosen by type and returns the decrypted reply. The reply
 * envelope holds timestamp, data and signature nodes, and the signature must equal md5(dsn +
 * timestamp + data) before data is decrypted with a helper keyed by dsn. Every failure is logged
 * and surfaces as a ClientException, keeping its code if it already was one and becoming
 * NETWORK_EXCEPTION otherwise.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using com.sprite.fenrelio.data;
using System.Security.Cryptography;


namespace com.sprite.fenrelio.helper
{
    public class HttpRequest
    {
        public static String postHttpRequest(string dsn, int type, String postData)
        {
            string responseContent = "";
            LogHelper.Info(typeof(HttpRequest), "Request:" + postData);
            try
            {
                ASCIIEncoding encoding = new ASCIIEncoding();
                byte[] data = encoding.GetBytes(postData);

                // A type that matches none of the three constants leaves the URL empty, so
                // WebRequest.Create throws and the caller sees NETWORK_EXCEPTION.
                string request_url = "";
                if (type == SERVER.WXPAY)
                {
                    request_url = ClientData.Instance.WXPAY_URL;
                }
                else if (type == SERVER.ALIPAY)
                {
                    request_url = ClientData.Instance.ALIPAY_URL;

                }
                else if (type == SERVER.UNITIVE)
                {
                    request_url = ClientData.Instance.UNITIVE_URL;

                }

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(request_url);
                // TIMEOUT is in milliseconds and defaults to 20000.
                request.Timeout = ClientData.Instance.TIMEOUT;
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = data.Length;
                Stream stream = request.GetRequestStream();
                stream.Write(data, 0, data.Length);
                stream.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse() ;
                StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
                responseContent = sr.ReadToEnd();
                sr.Close();
                // A bare "-1" body is treated as a server-side error before any parsing takes
                // place.
                if (StringUtils.equals("-1", responseContent))
                {
                    throw new ClientException(ClientException.SERVER_EXCEPTION);
                }
                // Escaped angle brackets are restored first so the envelope nodes can be found,
                // and restored again after decryption for the inner XML.
                responseContent = responseContent.Replace("&lt;", "<").Replace("&gt;", ">");
                string timestamp = XmlHelper.GetXMLNode("timestamp", responseContent);
                string xmldata = XmlHelper.GetXMLNode("data", responseContent);
                string signature = XmlHelper.GetXMLNode("signature", responseContent);
                string sign = DataHelper.md5(dsn+ timestamp + xmldata);
                // Equals here is ordinal and case-sensitive, so the server must send the same
                // uppercase hex that md5 produces.
                if (!sign.Equals(signature))
                {
                    throw new ClientException(ClientException.SIGNATURE_EXCEPTION);
                }
                AESHelper aesHelper = AESHelper.GetDecryptHelper(dsn);
                responseContent = aesHelper.AESDecrypt(xmldata).Replace("&lt;", "<").Replace("&gt;", ">");
                LogHelper.Debug(typeof(HttpRequest), "明文Response:" + responseContent);

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                LogHelper.Error(typeof(HttpRequest), e);
                throw e as ClientException ?? new ClientException(ClientException.NETWORK_EXCEPTION);
            }
            return responseContent;
        }

        private static String utf8Str2Base64(String txt)
        {
            byte[] by = Encoding.UTF8.GetBytes(txt);
            return Convert.ToBase64String(by);
        }



    }
}
