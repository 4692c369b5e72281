/*
 * Reads element text from XML by plain tag search, either as one value, as a list, or parsed to a
 * number. The arguments come in the order node name, then content, which is the reverse of
 * StringUtils.extractXmlNode.
 */
using com.sprite.fenrelio.data;
using System;

namespace com.sprite.fenrelio.helper
{
    public class XmlHelper
    {
        public static String GetXMLNode(String nodename, String xmlcontent)
        {
            String resulttxt = "";
            String sBeginString = "<" + nodename + ">";
            String sEndString = "</" + nodename + ">";
            int iBeginPos = -1;
            int iEndPos = -1;
            iBeginPos = xmlcontent.IndexOf(sBeginString);
            if (iBeginPos >= 0)
            {
                iEndPos = xmlcontent.IndexOf(sEndString);
                // Unlike StringUtils.extractXmlNode, an end tag found at index 0 or 1 counts as
                // missing.
                if (iEndPos > 1)
                {
                    iBeginPos = iBeginPos + sBeginString.Length;
                    resulttxt = xmlcontent.Substring(iBeginPos, iEndPos - iBeginPos);
                }
            }
            return resulttxt;
        }
        /// <summary>
        /// Example: for "&lt;v&gt;1&lt;/v&gt;&lt;v&gt;2&lt;/v&gt;" and "v", the first match runs
        /// from 0 to the end tag at 4 and gives "1". The next start tag is found at 8, its end tag
        /// at 12, and that gives "2". The next search then finds nothing, so the list is ["1","2"].
        /// </summary>
        public static System.Collections.ArrayList GetXMLNodes(String nodename, String xmlcontent)
        {
            System.Collections.ArrayList retStrArray = new System.Collections.ArrayList();
            String sBeginString = "<" + nodename + ">";
            String sEndString = "</" + nodename + ">";
            int iBeginPos = -1;
            int iEndPos = -1;
            int Length = xmlcontent.Length;
            iBeginPos = xmlcontent.IndexOf(sBeginString);
            while ((iBeginPos >= 0) && (iBeginPos < Length))
            {
                iEndPos = xmlcontent.IndexOf(sEndString, iBeginPos + 1);
                if ((iEndPos > 1) && (iEndPos < Length))
                {
                    iBeginPos = iBeginPos + sBeginString.Length;
                    String ss = xmlcontent.Substring(iBeginPos, iEndPos - iBeginPos);
                    retStrArray.Add(ss);
                }
                // The next search starts after the end tag just used; a missing end tag sets -1
                // and stops the loop.
                iBeginPos = iEndPos < 0 ? -1 : xmlcontent.IndexOf(sBeginString, iEndPos + 1);
            }
            return retStrArray;
        }
        public static double GetDoubleNode(String nodename, String xmlcontent)
        {
            String stext = GetXMLNode(nodename, xmlcontent);
            try
            {
                // Parsing uses the current culture. A missing node gives "", which, like any other
                // parse failure, is logged and returned as 0, so a failure cannot be told apart
                // from a real zero.
                return double.Parse(stext);
            }
            catch (Exception e)
            {
                LogHelper.Error(typeof(XmlHelper), e);
                return 0;
            }
        }
        public static int GetIntNode(String nodename, String xmlcontent)
        {
            String stext = GetXMLNode(nodename, xmlcontent);
            try
            {
                // Both overflow and format errors return 0.
                return int.Parse(stext);

            }
            catch (Exception e)
            { LogHelper.Error(typeof(XmlHelper), e); return 0; }
        }
    }
}
