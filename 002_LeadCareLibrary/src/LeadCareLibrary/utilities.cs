using System;
using System.Linq;
using System.Text;

namespace DorveDor
{
    public static class utilities
    {
        #region big number utility methods

        /// <summary>
        ///     Convert a native c# datetime to a timestamp
        /// </summary>
        /// <param name="datetime"></param>
        /// <param name="zeroYear">If no zero year is supplied, use the Linux timestamp convention</param>
        /// <returns></returns>
        public static int dateTimeToTimeStamp(DateTime datetime, int zeroYear = 1970)
        {
            // Whole seconds since Jan 1 of zeroYear UTC. The input is converted to UTC first, so
            // an Unspecified kind is taken as local. The cast truncates: 1970-01-01 00:01:30.9 UTC
            // gives 90.
            var d1 = new DateTime(zeroYear, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (int)(datetime.ToUniversalTime() - d1).TotalSeconds;
        }

        /// <summary>
        ///     Convert a timestamp to DateTime
        /// </summary>
        /// <param name="timeStamp"></param>
        /// <param name="zeroYear">If no zero year is supplied, use the Linux timestamp convention</param>
        /// <returns>DateTime in local time</returns>
        public static DateTime timeStampToDateTime(int timeStamp, int zeroYear = 1970)
        {
            // Inverse of dateTimeToTimeStamp, returning local time. Example: 90 is 00:01:30 UTC,
            // shown in local time.
            var datetime = new DateTime(zeroYear, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            return datetime.AddSeconds(timeStamp).ToLocalTime();
        }

        /// <summary>
        ///     Convert a base36 timestamp (for example one produced by timeStampToBase36) back to a 32-bit
        ///     timestamp based at UTC epoch of January 1, 1970 as used in Linux.
        /// </summary>
        /// <param name="stringBase36"></param>
        /// <returns></returns>
        public static int base36ToTimeStamp(string stringBase36)
        {
            // Bijective base 36: 'a' is 1 and '9' is 36, and there is no zero digit. Example: "aa"
            // = 1*36 + 1 = 37.
            const string initialChars = "abcdefghijklmnopqrstuvwxyz0123456789";
            var numBase = initialChars.Length;
            var result = 0;
            foreach (var character in stringBase36)
            {
                result = (result*numBase) + (initialChars.IndexOf(character) + 1);
            }

            return result;
        }

        /// <summary>
        ///     Convert a timestamp based at UTC epoch of January 1, 1970, such as created by dateTimeToTimeStamp,
        ///     to a base36 value of no more than 7 characters.
        /// </summary>
        /// <param name="timeStamp">
        ///     Integer value of a 32-bit timestamp rebased at zero year = 1970
        /// </param>
        /// <returns></returns>
        public static string timeStampToBase36(int timeStamp)
        {
            // Inverse of base36ToTimeStamp. Values 1 to 36 map straight to one character. Example:
            // 37 is decremented to 36, and 36 % 36 = 0 gives 'a'; 36 / 36 = 1, which decrements to
            // 0 and gives 'a'. The result is "aa".
            const Int32 groupMagnitude = 7;
            const string allChars = "abcdefghijklmnopqrstuvwxyz0123456789";
            const Int32 baseCount = 36;

            // maybe just shortcut, as cannot be on the exact zero year of 1970
            if (timeStamp <= baseCount)
                return allChars[timeStamp - 1].ToString();

            Int32 pad = groupMagnitude;

            // A 7-slot buffer filled from the right. Only the used tail is returned, so no padding
            // spaces appear.
            var base36Value = new StringBuilder().Append(' ', pad);
            var incoming = timeStamp;
            var remaining = pad;
            while (incoming > 0)
            {
                // Decrementing before the modulo yields the bijective digit, which is why the
                // alphabet has no zero character.
                var digit = --incoming % baseCount;
                base36Value[--remaining] = allChars[digit];
                incoming /= baseCount;
            }

            return base36Value.ToString(remaining, pad - remaining);
        }

        #endregion big number utility methods

        #region XML/JSON/UTF8 utility methods

        /// <summary>
        /// XML/JSON can only contain certain legal character values.
        /// </summary>
        /// <param name="chr">Character Value as Integer</param>
        /// <returns>True if character value can be legally stored inside an XML/JSON structure</returns>
        public static bool IsLegalXmlOrJsonChar(int chr)
        {
            // Accepts tab, LF, CR and the XML 1.0 character ranges; surrogate code units 0xD800 to
            // 0xDFFF are rejected. The 0x10000 range can match only when a whole code point is
            // passed, never a single char.
            return
                     (chr == 0x9 /*== '\t' == 9*/          ||
                      chr == 0xA /*== '\n' == 10*/         ||
                      chr == 0xD /*== '\r' == 13*/         ||
                     (chr >= 0x20   && chr <= 0xD7FF)      ||
                     (chr >= 0xE000 && chr <= 0xFFFD)      ||
                     (chr >= 0x10000 && chr <= 0x10FFFF))
                    ;
        }

        /// <summary>
        /// UTF8 is a Unicode character storage format much like an 8-bit character set. Some
        /// characters may not map to UTF8 and must be serialized. This was used to render UTF8
        /// serializable output from XML files input from ASCII and UTF16 sources.
        /// </summary>
        /// <param name="chr">Character Value as Integer</param>
        /// <returns>True if character value can be legally stored inside a UTF8 structure</returns>
        public static bool IsLegalUTF8Char(int chr)
        {
            // Valid characters are:
            //   9 == '\t'
            //   10 == '\n'
            //   13 == '\r'
            //   0x20 - 0xD7FF
            //   0xE000 - 0xFFFD
            //   0x10000 - 0x10FFFF
            return
                     (chr == 0x9 /*== '\t' == 9*/          ||
                      chr == 0xA /*== '\n' == 10*/         ||
                      chr == 0xD /*== '\r' == 13*/         ||
                     (chr >= 0x20   && chr <= 0xD7FF)      ||
                     (chr >= 0xE000 && chr <= 0xFFFD)      ||
                     (chr >= 0x10000 && chr <= 0x10FFFF))
                    ;
        }
 
        #endregion XML/JSON/UTF8 utility methods

    }
}
