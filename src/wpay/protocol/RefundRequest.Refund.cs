/*
 * Adds the refund-specific elements of RefundRequest: the transaction sequence, the refund fee in
 * fen and the reason. Each is a property serialized under its own XML element name.
 */
using System;
using System.Xml.Serialization;
using com.sprite.fenrelio.data;

namespace com.sprite.fenrelio.wpay.protocol
{
    public partial class RefundRequest
    {

        private String transSequence;
        private String refundFee;
        private String reason;

       
        /// <summary>
        /// 交易流水号, 微信与支付宝的退款使用此参数,最大长度: 20
        /// </summary>
        [XmlElement("trans_seq")]
        public String TransSequence
        {
            get { return transSequence; }
            set { transSequence = value; }
        }

        /// <summary>
        /// 退款费用, 单位:分,退款金额小于或等于消费金额, 其中银联和拉卡拉不支持部分退款
        /// </summary>
        [XmlElement("refund_fee")]
        public String RefundFee
        {
            // The fee is kept as text, so an amount in yuan must be converted first; for example,
            // DataHelper.UpdateYuan2Fen turns "1.5" into "150".
            get { return refundFee; }
            set { refundFee = value; }
        }

        /// <summary>
        /// 退款的原因,最大长度: 64
        /// </summary>
        [XmlElement("reason")]
        public String Reason
        {
            get { return reason; }
            set { reason = value; }
        }


    }
}
