using System;
using System.Xml.Serialization;
using com.sprite.fenrelio.data;

namespace com.sprite.fenrelio.wpay.protocol
{
    /// <summary>
    /// 退款查询响应类
    /// </summary>
    [Serializable]
	[XmlRoot("data")]
    public class QueryRefundResponse : RefundResponse
    {
    }
}
