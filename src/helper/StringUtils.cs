/*
 * Provides null-tolerant blank and equality checks, a tag-search extractor for flat XML, and the
 * writer of the error block.
 */
using com.sprite.fenrelio;
using System;
using System.Linq;
using System.Text;

namespace com.sprite.fenrelio.helper
{
    public class StringUtils
    {
        public static Boolean isBlank(String str)
        {
            // A string of only whitespace counts as blank, because Trim removes white-space
            // characters.
            if (str == null || str.Trim().Length == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static Boolean isNotBlank(String str)
        {
            return !isBlank(str);
        }

        public static Boolean equals(String str1, String str2)
        {
            // The comparison is ordinal and case-sensitive. Two nulls are equal, and a null never
            // equals a non-null.
            if (str1 != null)
            {
                return str1.Equals(str2);
            }
            else
            {
                return str2 == null;
            }
        }

        public static Boolean equalsWithAny(String str1, params String[] values)
        {
            foreach (String param in values)
            {
                if (equals(str1, param))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the first start tag and the first end tag anywhere in xml. For
        /// "&lt;a&gt;&lt;result&gt;Y&lt;/result&gt;&lt;/a&gt;" and "result", start becomes 3+8=11
        /// and end is 12, which gives "Y". Returns "" if either tag is missing. A null xml throws,
        /// and an end tag placed before the start tag gives a negative length and throws.
        /// </summary>
        public static String extractXmlNode(String xml, String nodeName)
        {
            String result = "";
            String startNode = "<" + nodeName + ">";
            String endNode = "</" + nodeName + ">";
            int start = -1;
            int end = -1;
            start = xml.IndexOf(startNode);
            if (start >= 0)
            {
                end = xml.IndexOf(endNode);
                if (end >= 0)
                {
                    start += startNode.Length;
                    result = xml.Substring(start, end - start);
                }
            }
            return result;
        }

        public static void putResult(StringBuilder ret, String code, String msg)
        {
            // code and msg are inserted without escaping.
            ret.Append("<data><code>" + code + "</code><msg>" + msg + "</msg></data>");
        }

        public static String getDllPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
