/*
 * Reads values back by position. A single static cursor walks an XmlNodeList one node per call, so
 * reads must follow exactly the order XmlHelpWriter wrote them.
 */
using System;
using System.Globalization;
using System.Xml;

namespace PerfectGameEngine
{
    public class XmlHelpReader
    {
        /// <summary>
        /// Shared by every reader call across all lists. reset must run before reading a new list.
        /// </summary>
        static int s_currentNodeNr;

        /// <summary>
        /// Set to -1 so that the first read takes index 0.
        /// </summary>
        public static void reset()
        {
            s_currentNodeNr = -1;
        }

        /// <summary>
        /// Convert throws a FormatException on non-numeric text, and the cursor has already
        /// advanced by then.
        /// </summary>
        public static int readInt(XmlNodeList list)
        {
            s_currentNodeNr++;
            return Convert.ToInt32(list[s_currentNodeNr].InnerText);
        }

        public static bool readBool(XmlNodeList list)
        {
            s_currentNodeNr++;
            return Convert.ToBoolean(list[s_currentNodeNr].InnerText);
        }

        public static string readString(XmlNodeList list)
        {
            s_currentNodeNr++;
            return list[s_currentNodeNr].InnerText;
        }

        /// <summary>
        /// Parsed with the invariant culture. Unreadable text gives 0 instead of an exception.
        /// </summary>
        public static float readFloat(XmlNodeList list)
        {
            s_currentNodeNr++;
            float ret = 0;
            float.TryParse(list[s_currentNodeNr].InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out ret);
            return ret;
        }
    }
}
