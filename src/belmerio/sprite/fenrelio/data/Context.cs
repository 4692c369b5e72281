/*
 * Carries the per-request values that FenreLioAPI fills in and each handler reads: channel type,
 * account, derived DSN and the raw posted XML.
 */
using System;

namespace belmerio.sprite.fenrelio.data
{
    class Context
    {
        public int Type { get; set; }

        public string Account { get; set; }

        public string DSN { get; set; }

        public string PostXml { get; set; }
    }
}
