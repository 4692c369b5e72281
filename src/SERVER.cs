/*
 * Integer codes for the three payment channels: WXPAY, ALIPAY and UNITIVE.
 */
namespace com.sprite.fenrelio
{
    /// <summary>
    /// 支付渠道类型
    /// </summary>
    public class SERVER
    {
        public const int WXPAY = 1;
        public const int ALIPAY = 2;
        public const int UNITIVE = 10;
    }
}
