/*
 * Carries a numeric error category along with the exception message, so callers can branch on
 * Code() while still showing readable text. The code-only constructor takes its message from a
 * fixed table of Chinese texts, and the other constructor keeps a message the caller supplies.
 */
using System;

namespace com.sprite.fenrelio
{

    /// <summary>
    /// 支付调用异常
    /// </summary>
    public class ClientException : Exception
    {
        /// <summary>
        /// Codes 1 to 10 each have their own text in GetMessage. Any other value still constructs,
        /// but it gets the generic fallback message.
        /// </summary>
        public const int CONFIG_EXCEPTION = 1;
        public const int NETWORK_EXCEPTION = 2;
        public const int NOT_SUPPORT_EXCEPTION = 3;
        public const int SIGNATURE_EXCEPTION = 4;
        public const int SERVER_EXCEPTION = 5;
        public const int XML_PARSE_EXCEPTION = 6;
        public const int CONNECT_PRINTER_EXCEPTION = 7;
        public const int PRINTER_DISABLE_EXCEPTION = 8;
        public const int NO_PRINTER_EXCEPTION = 9;
        public const int DATABASE_EXCEPTION = 10;

        private int code;

        public int Code() { return code; }
        public ClientException(int code)
            : base(GetMessage(code))
        {
            this.code = code;
        }

        public ClientException(int code, String msg)
            : base(msg)
        {
            this.code = code;
        }



        /// <summary>
        /// It is called from the base constructor argument, so it must stay static and cannot read
        /// instance state. A code outside 1 to 10 falls through the switch to the final return.
        /// </summary>
        private static String GetMessage(int code)
        {

            switch (code)
            {
                case CONFIG_EXCEPTION: return "客户端配置信息错误,请重新安装客户端.";
                case NETWORK_EXCEPTION: return "网络异常, 请检查网络是否正常连接. ";
                case NOT_SUPPORT_EXCEPTION: return "不支持的业务错误. ";
                case SIGNATURE_EXCEPTION: return "数据签名异常, 请重新安装客户端. ";
                case SERVER_EXCEPTION: return "服务器异常, 请重试, 或者联系技术人员. ";
                case XML_PARSE_EXCEPTION: return "XML解析错误, 请重试. ";
                case CONNECT_PRINTER_EXCEPTION: return "连接打印机失败, 请检查打印机是否连接正常. ";
                case PRINTER_DISABLE_EXCEPTION: return "未启用打印机, 如需要打印, 请在设置中启用打印机. ";
                case NO_PRINTER_EXCEPTION: return "没有正确设置打印机, 请在设置中设置可用的打印机. ";
                case DATABASE_EXCEPTION: return "操作本地数据库错误, 请联系技术人员. ";
            }

            return "未定义的系统未知异常";
        }

    }
}
