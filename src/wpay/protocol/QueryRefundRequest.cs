/*
 * XML body of a refund query. It is serialized under a data root and adds the original request
 * sequence, refund sequence and transaction sequence elements to what it inherits from
 * BasicRequest.
 */
using System;
using System.Xml.Serialization;
using com.sprite.fenrelio.data;

namespace com.sprite.fenrelio.wpay.protocol
{
    /// <summary>
    /// 退款查询请求类
    /// </summary>
    [Serializable]
	[XmlRoot("data")]
    public class QueryRefundRequest : BasicRequest
    {
        /// <summary>
        /// Backing fields for the properties below. A property left null is omitted from the
        /// serialized XML, since XmlSerializer skips null elements by default.
        /// </summary>
        private String oriReqseq;
        private String refundSequence;
        private String transSequence;

        /// <summary>
        /// 原始请求流水号, 格式： 请求超时使用相同的流水号再次提交, 业务结束后更换
        /// </summary>
        [XmlElement("ori_seq")]
        public String OriginalRequestSequence
        {
            get { return oriReqseq; }
            set { oriReqseq = value; }
        }

        /// <summary>
        /// 退款流水号, 同一笔订单，退款流水号不能重复（使用退款流水号）
        ///最大长度: 20
        /// </summary>
        [XmlElement("refund_seq")]
        public String RefundSequence
        {
            get { return refundSequence; }
            set { refundSequence = value; }
        }


        /// <summary>
        /// 交易流水号, 微信与支付宝的退款使用此参数,最大长度: 20
        /// </summary>
        [XmlElement("trans_seq")]
        public String TransSequence
        {
            get { return transSequence; }
            set { transSequence = value; }
        }

    }
}
