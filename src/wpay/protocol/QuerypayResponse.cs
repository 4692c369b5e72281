/*
 * The pay query response: every ScanpayResponse field, including status, plus total_fee as text,
 * under a data root.
 */
using System;
using System.Xml.Serialization;

namespace com.sprite.fenrelio.wpay.protocol
{
    [Serializable]
    [XmlRoot("data")]
    public class QuerypayResponse : ScanpayResponse
    {
        private String totalFee;
        [XmlElement("total_fee")]
        public String TotalFee
        {
            get { return this.totalFee; }
            set { this.totalFee = value; }
        }
    }
}
