/*
 * Defines the response fields common to every response, each mapped by XmlElement to its element
 * name; ScanpayResponse and RefundResponse extend it.
 */
using System;
using System.Xml.Serialization;

namespace com.sprite.fenrelio.data
{
    [Serializable]
    public class BasicResponse
    {
        private String responseType;
        [XmlElement("response_type")]
        public String ResponseType
        {
            get { return this.responseType; }
            set { this.responseType = value; }
        }
        private String requestSequence;
        [XmlElement("req_seq")]
        public String RequestSequence
        {
            get { return this.requestSequence; }
            set { this.requestSequence = value; }
        }
        private String responseSequence;
        [XmlElement("res_seq")]
        public String ResponseSequence
        {
            get { return this.responseSequence; }
            set { this.responseSequence = value; }
        }
        private String result;
        /// <summary>
        /// result is read by tag search in FenreLioBiz, where the value N marks a definite failure
        /// of pay and refund calls and of their queries.
        /// </summary>
        [XmlElement("result")]
        public String Result
        {
            get { return this.result; }
            set { this.result = value; }
        }
        private String code;
        /// <summary>
        /// code and msg have the same element names as the error block written by
        /// StringUtils.putResult, so the same tag lookups read either form.
        /// </summary>
        [XmlElement("code")]
        public String Code
        {
            get { return this.code; }
            set { this.code = value; }
        }
        private String msg;
        [XmlElement("msg")]
        public String Msg
        {
            get { return this.msg; }
            set { this.msg = value; }
        }
        private String serverTime;
        /// <summary>
        /// server_time is kept as text, and nothing here parses it into a date.
        /// </summary>
        [XmlElement("server_time")]
        public String ServerTime
        {
            get { return this.serverTime; }
            set { this.serverTime = value; }
        }
    }
}
