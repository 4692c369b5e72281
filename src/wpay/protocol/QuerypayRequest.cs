/*
 * The pay query request, serialized under a data root. To the shared fields it adds the references
 * that tie the query to an earlier pay.
 */
using com.sprite.fenrelio.data;
using System;
using System.Xml.Serialization;

namespace com.sprite.fenrelio.wpay.protocol
{
    [Serializable]
    [XmlRoot("data")]
    public class QuerypayRequest : BasicRequest
    {
        private String oriReqseq;
        /// <summary>
        /// The polling in scanPay fills ori_seq with the pay's req_seq and auth_code with the pay's
        /// auth code.
        /// </summary>
        [XmlElement("ori_seq")]
        public String OriginalRequestSequence
        {
            get { return this.oriReqseq; }
            set { this.oriReqseq = value; }
        }
        private String authCode;
        [XmlElement("auth_code")]
        public String AuthCode
        {
            get { return this.authCode; }
            set { this.authCode = value; }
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
