/*
 * Defines the fields that every request object shares, each mapped by XmlElement to its element
 * name. The protocol subclasses add their own fields and use data as the root element.
 */
using System;
using System.Xml.Serialization;

namespace com.sprite.fenrelio.data
{
    [Serializable]
    public class BasicRequest
    {
        private String requestType;
        [XmlElement("request_type")]
        public String RequestType
        {
            get { return this.requestType; }
            set { this.requestType = value; }
        }
        private String requestSequence;
        /// <summary>
        /// The pay and refund polling copies req_seq into ori_seq of their queries, while the query
        /// handlers overwrite it with a new value.
        /// </summary>
        [XmlElement("req_seq")]
        public String RequestSequence
        {
            get { return this.requestSequence; }
            set { this.requestSequence = value; }
        }
        private String dsn;
        /// <summary>
        /// The handlers always overwrite dsn with the DSN derived from account and password,
        /// whatever the posted XML holds.
        /// </summary>
        [XmlElement("dsn")]
        public String DSN
        {
            get { return this.dsn; }
            set { this.dsn = value; }
        }
        private String account;
        [XmlElement("account")]
        public String Account
        {
            get { return this.account; }
            set { this.account = value; }
        }
        private String channel;
        [XmlElement("channel")]
        public String Channel
        {
            get { return this.channel; }
            set { this.channel = value; }
        }
    }
}
