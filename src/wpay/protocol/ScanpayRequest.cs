/*
 * The scan pay request under a data root, carrying amount, product text and auth code, all as
 * strings.
 */
using com.sprite.fenrelio.data;
using System;
using System.Xml.Serialization;

namespace com.sprite.fenrelio.wpay.protocol
{
    [Serializable]
    [XmlRoot("data")]
    public class ScanpayRequest : BasicRequest
    {
        private String totalFee;
        [XmlElement("total_fee")]
        public String TotalFee
        {
            get { return this.totalFee; }
            set { this.totalFee = value; }
        }
        private String prodInfo;
        [XmlElement("prod_info")]
        public String ProdInfo
        {
            get { return this.prodInfo; }
            set { this.prodInfo = value; }
        }
        private String prodDetails;
        [XmlElement("prod_details")]
        public String ProdDetails
        {
            get { return this.prodDetails; }
            set { this.prodDetails = value; }
        }
        private String authCode;
        /// <summary>
        /// scanPay copies auth_code into every follow-up pay query.
        /// </summary>
        [XmlElement("auth_code")]
        public String AuthCode
        {
            get { return this.authCode; }
            set { this.authCode = value; }
        }
    }
}
