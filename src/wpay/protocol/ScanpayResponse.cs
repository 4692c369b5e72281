/*
 * The scan pay response under a data root. QuerypayResponse extends it, so pay and query responses
 * share these fields, and the fees are strings that nothing here converts.
 */
using com.sprite.fenrelio.data;
using System;
using System.Xml.Serialization;

namespace com.sprite.fenrelio.wpay.protocol
{
    [Serializable]
    [XmlRoot("data")]
    public class ScanpayResponse : BasicResponse
    {
        private String transSequence;
        [XmlElement("trans_seq")]
        public String TransSequence
        {
            get { return this.transSequence; }
            set { this.transSequence = value; }
        }
        private String status;
        /// <summary>
        /// status holds the values that scanPay and retryScanPay branch on: S is success, W is
        /// pending, and anything else is a final failure. Those methods read it from the raw XML by
        /// tag search.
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
        private String payTime;
        [XmlElement("pay_time")]
        public String PayTime
        {
            get { return this.payTime; }
            set { this.payTime = value; }
        }
    }
}
