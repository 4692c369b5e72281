/*
 * The refund request under a data root. ori_seq and total_fee are plain strings, so nothing here
 * checks that the amount is numeric.
 */
using com.sprite.fenrelio.data;
using System;
using System.Xml.Serialization;

namespace com.sprite.fenrelio.wpay.protocol
{
    [Serializable]
    [XmlRoot("data")]
    public partial class RefundRequest : BasicRequest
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
    }
}
