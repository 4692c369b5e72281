/*
 * Serializes to XML under a root named "data", carrying the inherited request fields plus one
 * ori_seq string element.
 */
using com.sprite.fenrelio.data;
using System;
using System.Xml.Serialization;

namespace com.sprite.fenrelio.wpay.protocol
{
    [Serializable]
    [XmlRoot("data")]
    public class RevokeRequest : BasicRequest
    {
        private string oriReqseq;

        /// <summary>
        /// XmlSerializer omits this element entirely when the value is null.
        /// </summary>
        [XmlElement("ori_seq")]
        public string OriginalRequestSequence
        {
            get { return oriReqseq; }
            set { oriReqseq = value; }
        }
    }
}
