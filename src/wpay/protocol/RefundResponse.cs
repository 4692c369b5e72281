/*
 * The refund response under a data root. It adds a refund sequence, amounts and status to the
 * common fields, and every amount is kept as a string.
 */
using com.sprite.fenrelio.data;
using System;
using System.Xml.Serialization;

namespace com.sprite.fenrelio.wpay.protocol
{
    [Serializable]
    [XmlRoot("data")]
    public class RefundResponse : BasicResponse
    {
        private String refundSequence;
        [XmlElement("refund_seq")]
        public String RefundSequence
        {
            get { return this.refundSequence; }
            set { this.refundSequence = value; }
        }
        private String totalFee;
        [XmlElement("total_fee")]
        public String TotalFee
        {
            get { return this.totalFee; }
            set { this.totalFee = value; }
        }
        private String refundFee;
        [XmlElement("refund_fee")]
        public String RefundFee
        {
            get { return this.refundFee; }
            set { this.refundFee = value; }
        }
        private String status;
        /// <summary>
        /// refund and retryRefund read this element from the raw response by tag search: S returns
        /// 1, W keeps polling, and any other value returns 0.
        /// </summary>
        [XmlElement("status")]
        public String Status
        {
            get { return this.status; }
            set { this.status = value; }
        }
        private String cashFee;
        [XmlElement("cash_fee")]
        public String CashFee
        {
            get { return this.cashFee; }
            set { this.cashFee = value; }
        }
        private String couponFee;
        [XmlElement("coupon_fee")]
        public String CouponFee
        {
            get { return this.couponFee; }
            set { this.couponFee = value; }
        }
    }
}
