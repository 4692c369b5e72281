/*
 * Public entry points for the payment platform. Each payment method wraps one call to
 * FenreLioBiz.FenreLioAPI, picks the channel with a SERVER constant and collects the reply XML in
 * a StringBuilder. Each channel comes in two shapes: one returns the API's integer code with the
 * XML in an out parameter, and the other returns only the XML and drops the code. isSuccess then
 * reads a reply to decide whether the payment went through, while getVersion and getDllPath expose
 * static client information.
 */
using System;
using com.sprite.fenrelio;
using com.sprite.fenrelio.data;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Text;
using com.sprite.fenrelio.helper;

namespace com.sprite.fenrelio
{
    public class YSTMain
    {

        /// <summary>检查是否支付成功
        /// 影响支付成功的因素：网络、系统异常、失败时一定要查询
        /// 调用支付之后，判断result是否”N”
        /// 如果不是，继续取status值看是否是”S”
        /// </summary>
        /// <param name="xml">支付之后返回的字符串</param>
        public bool isSuccess(String xml)
        {
            // The checks run in order. A result of "N" fails at once, whatever the status says, so
            // result N with status S gives false. Otherwise only a status of exactly "S" gives
            // true, so any other or absent status also gives false.
            string result = StringUtils.extractXmlNode(xml,"result");
            if (StringUtils.equals(result, "N"))
            {
                return false;
            }

            string status = StringUtils.extractXmlNode(xml,"status");
            if (StringUtils.equals(status, "S"))
            {
                return true;
            }

            return false;
        }


        /// <summary>支付平台的微信支付使用的API,参数是一个xml格式的数据包
        /// </summary>
        /// <param name="postXml">请求xml，具体格式在提供的文档里有详细说明</param>
        /// <param name="result">返回的结果xml，具体格式在提供的文档里有详细说明</param>
        /// <returns>0 正确返回 ，非0都是错误的返回</returns>
        public int YSTWeixinPay(string postXml, out string result)
        {
            // FenreLioAPI fills the builder, and its return code is passed back unchanged, with 0
            // meaning success. result is assigned even when the code is nonzero.
            StringBuilder resultBuilder = new StringBuilder();
            int hr = FenreLioBiz.FenreLioAPI(SERVER.WXPAY, postXml, resultBuilder);
            result = resultBuilder.ToString();
            return hr;
        }
        
        /// <summary>支付平台的微信支付使用的API,参数是一个xml格式的数据包
        /// </summary>
        /// <param name="postXml">请求xml，具体格式在提供的文档里有详细说明</param>
        /// <returns>返回的结果xml，具体格式在提供的文档里有详细说明</returns>
        public string YSTWeixinPay1(string postXml)
        {
            StringBuilder resultBuilder = new StringBuilder();
            // The return code is dropped here, so a caller of the 1 variants can tell failure only
            // from the reply XML, for example through isSuccess.
            FenreLioBiz.FenreLioAPI(SERVER.WXPAY, postXml, resultBuilder);
            return resultBuilder.ToString();
        }

        /// <summary>支付平台的支付宝支付使用的API,参数是一个xml格式的数据包
        /// </summary>
        /// <param name="postXml">请求xml，具体格式在提供的文档里有详细说明</param>
        /// <param name="result">返回的结果xml，具体格式在提供的文档里有详细说明</param>
        /// <returns>0 正确返回 ，非0都是错误的返回</returns>
        public int YSTAliPay(string postXml, out string result)
        {
            StringBuilder resultBuilder = new StringBuilder();
            int hr = FenreLioBiz.FenreLioAPI(SERVER.ALIPAY, postXml, resultBuilder);
            result = resultBuilder.ToString();
            return hr;
        }

        /// <summary>支付平台的支付宝支付使用的API,参数是一个xml格式的数据包
        /// </summary>
        /// <param name="postXml">请求xml，具体格式在提供的文档里有详细说明</param>
        /// <returns>返回的结果xml，具体格式在提供的文档里有详细说明</returns>
        public string YSTAliPay1(string postXml)
        {
            StringBuilder resultBuilder = new StringBuilder();
            FenreLioBiz.FenreLioAPI(SERVER.ALIPAY, postXml, resultBuilder);
            return resultBuilder.ToString();
        }

        /// <summary>支付平台的条码自动支付使用的API,参数是一个xml格式的数据包
        /// </summary>
        /// <param name="postXml">请求xml，具体格式在提供的文档里有详细说明</param>
        /// <param name="result">返回的结果xml，具体格式在提供的文档里有详细说明</param>
        /// <returns>0 正确返回 ，非0都是错误的返回</returns>
        public int YSTUnitivePay(string postXml, out string result)
        {
            StringBuilder resultBuilder = new StringBuilder();
            int hr = FenreLioBiz.FenreLioAPI(SERVER.UNITIVE, postXml, resultBuilder);
            result = resultBuilder.ToString();
            return hr;
        }


        /// <summary>支付平台的条码自动支付使用的API,参数是一个xml格式的数据包
        /// </summary>
        /// <param name="postXml">请求xml，具体格式在提供的文档里有详细说明</param>
        /// <returns>返回的结果xml，具体格式在提供的文档里有详细说明</returns>
        public string YSTUnitivePay(string postXml)
        {
            // This has the same name as the out-parameter overload above and is told apart by the
            // out argument. Like the 1 variants, it drops the return code.
            StringBuilder resultBuilder = new StringBuilder();
            FenreLioBiz.FenreLioAPI(SERVER.UNITIVE, postXml, resultBuilder);
            return resultBuilder.ToString();
        }

        /// <summary>
        /// 获取支付DLL对应SDK的版本号
        /// </summary>
        /// <returns></returns>
        public string getVersion()
        {
            // Reads the static VERSION field directly, so it never touches ClientData.Instance and
            // never triggers loading the config file.
            return ClientData.VERSION;
        }

        /// <summary>
        /// 获取belmerio.dll的本地路径
        /// </summary>
        /// <returns>belmerio.dll文件的路径</returns>
        public string getDllPath()
        {
            return StringUtils.getDllPath();
        }



    }

}
