using com.sprite.fenrelio.data;
using System;
using System.Xml.Serialization;

namespace com.sprite.fenrelio.wpay.protocol
{
    [Serializable]
    [XmlRoot("data")]
    public class RefundRequest : BasicRequest
    {
        private String oriReqseq;
        [XmlElement("ori_seq")]
        public String OriginalRequestSequence
        {
            get { return this.oriReqseq; }
            set { this.oriReqseq = value; }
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
        private String transSequence;
        [XmlElement("trans_seq")]
        public String TransSequence
        {
            get { return this.transSequence; }
            set { this.transSequence = value; }
        }
    }
}
