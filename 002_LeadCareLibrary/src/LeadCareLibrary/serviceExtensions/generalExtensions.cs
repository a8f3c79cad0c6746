using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace DorveDor
{
    #region Type extension methods

    public static class extensions
    {
        #region basic type parsing extensions

        /// <summary>
        /// Parses content into a specified type,returning the specified else value
        /// if conversion is not possible
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parseObj"></param>
        /// <param name="returnValueIfFailorNull"></param>
        /// <returns></returns>
        public static T Parse<T>(this IConvertible parseObj, T returnValueIfFailorNull = default(T))
        {
            // Convert.ChangeType uses the current culture, so numeric and date text parse
            // according to the machine's settings.
            T returnValue = returnValueIfFailorNull;
            try
            {
                returnValue = (T)Convert.ChangeType(parseObj, typeof(T));
                // ChangeType of null to string yields null, so the fallback replaces it.
                if (typeof(T) == typeof(string) && parseObj == null)
                {
                    returnValue = returnValueIfFailorNull;
                }
            }
            catch (Exception)
            {
                // Only bool gets a second chance. "1" gives true, while "0" or "yes" gives the
                // fallback (false by default), because Boolean parsing accepts only "True" and
                // "False".
                if (typeof(T) == typeof(bool) && parseObj != null)
                {
                    // accept "1" as a boolean true
                    if (parseObj.ToString() == "1")
                    {
                        returnValue = (T)Convert.ChangeType("true", typeof(T));
                    }
                }
                else
                {
                    returnValue = returnValueIfFailorNull;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Parses any object into a string without causing exceptions; empty string if exceptional
        /// </summary>
        /// <param name="parseObj"></param>
        /// <param name="trimEnds"></param>
        /// <returns></returns>
        public static string ParseToString(this IConvertible parseObj, bool trimEnds = false)
        {
            string retVal = string.Empty;
            // Null and DBNull both give empty. NUL characters are removed from the text.
            if (parseObj != null && parseObj != DBNull.Value)
            {
                try
                {
                    retVal = parseObj.ToString().Replace(Convert.ToChar(0).ToString(), "");
                }
                catch (Exception)
                {
                    retVal = string.Empty;
                }
            }

            if (trimEnds)
            {
                return retVal.Trim();
            }
            else
            {
                return retVal;
            }
        }
        #endregion basic type parsing extensions

        #region string extensions

        /// <summary>
        /// Ensure string is padded to at least a particular length.
        /// If string is longer than length, will chop the input string.
        /// </summary>
        /// <param name="stringObj"></param>
        /// <param name="totalLength"></param>
        /// <param name="padCharAsString">by default, left-justify</param>
        /// <returns></returns>
        public static string PadToLength(this string stringObj, int totalLength, string padCharAsString = " ")
        {
            // Trims first and treats null or whitespace as empty, then cuts or pads on the right.
            // Example: "ab".PadToLength(5, "0") gives "ab000". The result is exactly totalLength
            // characters only with a one-character pad string; "--" adds two per step.
            string retVal = string.Empty;

            if (!string.IsNullOrWhiteSpace(stringObj))
            {
                retVal = stringObj.Trim();
            }

            if (retVal.Length > totalLength)
            {
                retVal = retVal.Substring(0, totalLength);
            }
            else
            {
                int padCount = totalLength - retVal.Length;
                for (int paddingToDo = 0; paddingToDo < padCount; paddingToDo++)
                {
                    retVal += padCharAsString;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Removes some HTML/XML/JSON parsing artifacts from string before storage
        /// </summary>
        /// <param name="stringObj">The string content being stored</param>
        /// <returns>A string stripped of unwanted artifacts</returns>
        public static string StripUnwantedSerializationChars(this string stringObj)
        {
            string retVal = string.Empty;
            if (!string.IsNullOrWhiteSpace(stringObj))
            {
                retVal = stringObj;
                try
                {
                    // Remove these chars entirely
                    retVal = System.Text.RegularExpressions.Regex.Replace(retVal, @"[\^\<\>\&\{\}\[\]\|\""']", "");

                    StringBuilder sb2 = new StringBuilder(retVal.Length);
                    foreach (char character in retVal)
                    {
                        // Keeps tab, LF, CR and characters from 0x20 up, and drops other control
                        // characters. Each UTF-16 char is checked alone, so surrogate halves fail
                        // and characters outside the Basic Multilingual Plane are removed.
                        if (utilities.IsLegalUTF8Char(character) && utilities.IsLegalXmlOrJsonChar(character))
                        {
                            sb2.Append(character);
                        }
                    }
                    retVal = sb2.ToString();
                }
                catch (Exception)
                {
                    // Any failure yields empty rather than partly cleaned text.
                    retVal = string.Empty;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Format a string of numbers as a phone number if not already formatted.
        /// </summary>
        /// <param name="stringObj">Input telephone string to format.</param>
        /// <returns>A formatted telephone number.</returns>
        public static string FormatAsPhoneNumber(this string stringObj)
        {
            string retVal = string.Empty;

            if (!string.IsNullOrWhiteSpace(stringObj))
            {
                retVal = stringObj.Trim();
            }

            // Decides by trimmed length only. "1234567" gives "123-4567" and "1234567890" gives
            // "(123) 456-7890". Already formatted text has another length and comes back trimmed
            // but unchanged. A matching length containing non-digits fails the pattern and is also
            // returned unchanged.
            switch (retVal.Length)
            {
                case 7:
                    return System.Text.RegularExpressions.Regex.Replace(retVal, @"(\d{3})(\d{4})", "$1-$2");
                case 10:
                    return System.Text.RegularExpressions.Regex.Replace(retVal, @"(\d{3})(\d{3})(\d{4})", "($1) $2-$3");
                case 11:
                    return System.Text.RegularExpressions.Regex.Replace(retVal, @"(\d{1})(\d{3})(\d{3})(\d{4})", "$1-$2-$3-$4");
                default:
                    return retVal;
            }
        }

        /// <summary>
        ///     The specified string gets returned in a POSIX-safe format that is suitable for filenames
        /// </summary>
        /// <param name="stringToParse"></param>
        /// <param name="maxNamePartLength">Constrain length of each part of filename; optional.</param>
        /// <returns>The POSIX-safe string</returns>
        public static string ToValidFileSystemName(this string stringToParse, int maxNamePartLength = 60)
        {
            if (string.IsNullOrWhiteSpace(stringToParse))
                return string.Empty;

            try
            {
                string retVal = stringToParse;

                // Remove unwanted characters before other filter operations
                retVal = StripUnwantedSerializationChars(retVal);

                // Remove bad characters not already eliminated by serialization text subs
                retVal = System.Text.RegularExpressions.Regex.Replace(retVal, @"[\^\%\&\*\?\,\:\;\|\""'\=]", "");

                // Replace whitespace
                retVal = System.Text.RegularExpressions.Regex.Replace(retVal, @"[\s+]", "_",
                    System.Text.RegularExpressions.RegexOptions.Multiline);

                // The whitespace pattern above is a character class, so each whitespace character
                // and each '+' become '_'. Here slashes, backslashes, < and > do too, and runs of
                // '_' then collapse to one.
                retVal = System.Text.RegularExpressions.Regex.Replace(retVal, @"[/\\<>]", "_");
                retVal = System.Text.RegularExpressions.Regex.Replace(retVal, @"[_]+", "_");

                // Maintain the file extension, but sanitize it
                char[] delimiters = new char[] { '.' };
                // Empty parts are dropped, so "a..b" becomes "a.b". A leading dot is lost only
                // when more than one part remains: ".config.json" becomes "config.json".
                string[] filenameParts = retVal.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);

                // Every part but the last forms the name, and only that name is cut to
                // maxNamePartLength; the extension is kept whole. Example: "my report
                // v2.final.json" becomes "my_report_v2.final.json".
                string fileName = string.Join(".", filenameParts, 0, Math.Max(1, filenameParts.Length - 1));
                if (fileName.Length > maxNamePartLength)
                {
                    fileName = fileName.Substring(0, maxNamePartLength);
                }

                if (filenameParts.Length > 1)
                {
                    if (!string.IsNullOrWhiteSpace(filenameParts[filenameParts.Length - 1]))
                    {
                        retVal = fileName + "." + filenameParts[filenameParts.Length - 1];
                    }
                }
                else if (filenameParts[0].Length > maxNamePartLength)
                {
                    // A single part keeps its text unless it exceeds the limit, so ".gitignore" is
                    // returned as is.
                    retVal = fileName;
                }

                return retVal;
            }
            catch (Exception)
            {
                // Input made only of dots leaves no parts, so the Join throws and this returns
                // empty.
                return string.Empty;
            }
        }

        /// <summary>
        /// Converts an escaped XML string substitution to unescaped HTML characters.
        /// This is sort of a food fight, because it is not clear if there is a way to
        /// specify UTF8 BOM on file writes, and not have it be replaced internally with
        /// other byte characters. So rendering in XML must be done using a
        /// replacement serialization of special characters.
        /// Manual conversion to/from HTML escaped commands to implement XML storage.
        /// Observed problems ignoring XSD InnerXML storage of some characters, even
        /// after setting the encoding to UTF8 in a preamble to the .xml output.
        /// </summary>
        /// <param name="stringObj"></param>
        /// <returns></returns>
        public static string UnescapeFromXMLStorage(this string stringObj)
        {
            // HTML unescape always starts with the ampersand
            // --> "&lt;"   LESS THAN
            // --> "&gt;"   GREATER THAN
            // --> "&quot;" DOUBLE QUOTATION MARK
            // --> "&amp;"  AMPERSAND
            // --> "&apos;" APOSTROPHE
            string retVal = string.Empty;
            if (!string.IsNullOrWhiteSpace(stringObj))
            {
                retVal = stringObj.Trim();
            }

            // Null or whitespace gives empty, and other input is trimmed. "&amp;" is replaced
            // last, so only one level is decoded: "&amp;lt;" becomes "&lt;", not "<".
            retVal = retVal.Replace("&lt;", "<");   // LESS THAN
            retVal = retVal.Replace("&gt;", ">");   // GREATER THAN
            retVal = retVal.Replace("&quot;", "\""); // DOUBLE QUOTATION MARK
            retVal = retVal.Replace("&apos;", "'");  // APOSTROPHE
            retVal = retVal.Replace("&amp;", "&");  // AMPERSAND

            return retVal;
        }

        /// <summary>
        /// Converts some XML unsafe characters to an escaped form for storage as XML.
        /// This is sort of a food fight, because it is not clear if there is a way to
        /// specify UTF8 BOM on file writes, and not have it be replaced interally with
        /// other byte characters. So rendering in XML must be done using a
        /// replacement serialization of special characters.
        /// Manual conversion to/from HTML escaped commands to implement XML storage.
        /// Observed problems ignoring XSD InnerXML storage of some characters, even
        /// after setting the encoding to UTF8 in a preamble to the .xml output.
        /// </summary>
        /// <param name="stringObj"></param>
        /// <returns></returns>
        public static string EscapeForXMLStorage(this string stringObj)
        {
            // HTML escape always starts with the ampersand
            // --> "&lt;"   LESS THAN
            // --> "&gt;"   GREATER THAN
            // --> "&quot;" DOUBLE QUOTATION MARK
            // --> "&amp;"  AMPERSAND
            // --> "&apos;" APOSTROPHE
            string retVal = string.Empty;
            if (!string.IsNullOrWhiteSpace(stringObj))
            {
                retVal = stringObj.Trim();
            }

            // "&" is escaped first so the entities added below are not escaped again. Escape
            // followed by Unescape returns the trimmed input.
            retVal = retVal.Replace("&", "&amp;");  // AMPERSAND
            retVal = retVal.Replace("<", "&lt;");   // LESS THAN
            retVal = retVal.Replace(">", "&gt;");   // GREATER THAN
            retVal = retVal.Replace("\"", "&quot;"); // DOUBLE QUOTATION MARK
            retVal = retVal.Replace("'", "&apos;");  // APOSTROPHE

            return retVal;
        }

        #endregion string extensions

        #region DateTime extensions

        /// <summary>
        /// Convert nullable date/time to string (with timezone) suitable for JSON export
        /// </summary>
        /// <param name="nullableDateTime"></param>
        /// <returns></returns>
        public static string ToJSONString(this DateTime? nullableDateTime)
        {
            // Null gives null, not an empty string.
            if (nullableDateTime == null)
            {
                return null;
            }
            DateTime dateTime = (DateTime)nullableDateTime;
            // UTC values are shifted to local time, and Local or Unspecified values are taken as
            // local. The "s" format omits the offset, so the text is local wall-clock time to the
            // second with no zone suffix.
            if (dateTime.Kind == DateTimeKind.Utc)
                dateTime = dateTime.ToLocalTime();
            DateTimeOffset dateTimeWithTZ = new DateTimeOffset(dateTime, TimeZoneInfo.Local.GetUtcOffset(dateTime));
            return dateTimeWithTZ.ToString("s");
        }

        /// <summary>
        /// Convert date/time to string (with timezone) suitable for JSON export
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static string ToJSONString(this DateTime dateTime)
        {
            // Same conversion as the nullable overload above.
            if (dateTime.Kind == DateTimeKind.Utc)
                dateTime = dateTime.ToLocalTime();
            DateTimeOffset dateTimeWithTZ = new DateTimeOffset(dateTime, TimeZoneInfo.Local.GetUtcOffset(dateTime));
            return dateTimeWithTZ.ToString("s");
        }

        #endregion DateTime extensions

        #region Regex extensions

        /// <summary>
        /// Remove all text except alphanumerics from string
        /// </summary>
        /// <param name="stringToParse"></param>
        /// <returns></returns>
        public static string AlphanumericOnly(this string stringToParse)
        {
            System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.Multiline;
            // Only ASCII letters and digits survive; accented letters are removed.
            return System.Text.RegularExpressions.Regex.Replace(stringToParse, @"[^A-Za-z0-9]", "", options).Trim();
        }
        public static string AlphanumericOnly_ALL_CAPS(this string stringToParse)
        {
            System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.Multiline;
            return System.Text.RegularExpressions.Regex.Replace(stringToParse, @"[^A-Za-z0-9]", "", options).Trim().ToUpper();
        }


        /// <summary>
        /// Remove all text except numerics from string
        /// </summary>
        /// <param name="stringToParse"></param>
        /// <returns></returns>
        public static string NumericOnly(this string stringToParse)
        {
            System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.Multiline;
            // In .NET, \d matches any Unicode decimal digit, so non-ASCII digits survive here,
            // unlike in AlphanumericOnly. Example: "(123) 456-7890" gives "1234567890".
            return System.Text.RegularExpressions.Regex.Replace(stringToParse.StripUnwantedSerializationChars(), @"[^\d]+", "", options).Trim();
        }

        #endregion Regex extensions

    }

    #endregion Type extension methods

    #region Serialization contract resolvers

    /// <summary>
    /// Drops properties whose serialized name, after any JsonProperty renaming, is in the list. The
    /// match is case-sensitive.
    /// </summary>
    public class IgnorePropertyContractResolver : DefaultContractResolver
    {
        private readonly List<string> _namesOfPropertiesToIgnore;

        public IgnorePropertyContractResolver(List<string> namesOfPropertiesToIgnore)
        {
            this._namesOfPropertiesToIgnore = namesOfPropertiesToIgnore;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            return
                base.CreateProperties(type, memberSerialization)
                    .Where(p => !this._namesOfPropertiesToIgnore.Contains(p.PropertyName))
                    .ToList();
        }
    }

    #endregion Serialization contract resolvers
}
