using System.Collections.Generic;
using System.IO;
using System.Text;
using System;

namespace DorveDor
{
    /// <summary>
    /// Appends entries to a monthly text log in a "logfiles" folder, newest entry first. Failures
    /// while writing the entry are reported as false.
    /// </summary>
    public static class logging
    {
        /// <summary>
        /// This is used to track exceptions and also informational entries
        /// </summary>
        /// <param name="systemMessage"></param>
        /// <param name="exceptionObject"></param>
        /// <returns></returns>
        public static bool log_exception(string systemMessage, Exception exceptionObject = null)
        {
            bool result = false;

            // Set the path to the log data directory
            string logDirectory = Path.Combine(Environment.CurrentDirectory, "logfiles");

            // Should we create the directory?
            if (!Directory.Exists(logDirectory))
            {
                // This runs before the try block, so a failure to create the directory reaches the
                // caller instead of returning false.
                Directory.CreateDirectory(logDirectory);
            }

            // Date/time stamp for log
            DateTime now = DateTime.Now;
            // Uses a 12-hour clock with an AM/PM designator and minute precision. "/" is replaced
            // by the culture's date separator, so the text can differ between machines.
            string currDateTimeLogString = now.ToString("yyyy/MM/dd hh:mm tt");

            // One logfile per year/month
            string currLogFileName = now.ToString("yyyy_MM") + "_logfile.txt";
            // One file per calendar month, named "<year>_<month>_logfile.txt". A new month starts
            // a new file, and the cap in PrependLinesToFile bounds each file.
            string currLogFileFullName = Path.Combine(logDirectory, currLogFileName);

            List<string> contentToPrepend = new List<string>();

            string logLinePart1 = string.Empty;
            string exceptionMessage = string.Empty;
            string exceptionInnerMessage = string.Empty;
            string exceptionType = string.Empty;
            string exceptionSource = string.Empty;
            string exceptionStackTrace = string.Empty;

            if (exceptionObject != null)
            {
                // ParseToString turns null into empty and trims, so a null Message, Source or
                // StackTrace cannot throw here.
                exceptionMessage = exceptionObject.Message.ParseToString(true);

                exceptionInnerMessage = string.Empty;
                if (exceptionObject.InnerException != null)
                {
                    exceptionInnerMessage = exceptionObject.InnerException.Message;
                }

                exceptionType = exceptionObject.GetType().Name;
                // The type name is capped at 200 characters and the source at 500. The message and
                // stack trace are not capped.
                if (exceptionType.Length > 200)
                {
                    exceptionType = exceptionType.Substring(0, 200);
                }

                exceptionSource = exceptionObject.Source.ParseToString(true);
                if (exceptionSource.Length > 500)
                {
                    exceptionSource = exceptionSource.Substring(0, 500);
                }

                exceptionStackTrace = exceptionObject.StackTrace.ParseToString(true);
            }

            try
            {
                // Always log the entry time, the system message, and a couple of exception things
                logLinePart1 = currDateTimeLogString + " | " + systemMessage;
                // Entry order is the header line, then the exception detail line, then the stack
                // trace. PrependLinesToFile keeps this order at the head of the file.
                contentToPrepend.Add(logLinePart1);

                // With any exception object the type name is non-blank, so every exception gets
                // the detail line. A call without one writes only the header line.
                if (!string.IsNullOrWhiteSpace(exceptionInnerMessage) ||
                    !string.IsNullOrWhiteSpace(exceptionType) ||
                    !string.IsNullOrWhiteSpace(exceptionSource))
                {
                    if (!string.IsNullOrWhiteSpace(exceptionInnerMessage))
                    {
                        logLinePart1 = exceptionMessage + " " + exceptionInnerMessage +
                            " exceptionType: " + exceptionType + " source: " + exceptionSource;
                    }
                    else
                    {
                        logLinePart1 = exceptionMessage + " exceptionType: " + exceptionType +
                            " source: " + exceptionSource;
                    }

                    // ... and log it
                    contentToPrepend.Add(logLinePart1);
                }

                // A stack trace is usually multi-line. It goes in as one list item but becomes
                // several physical lines in the file.
                if (!string.IsNullOrWhiteSpace(exceptionStackTrace))
                {
                    logLinePart1 = "   stackTrace: " + exceptionStackTrace;

                    // ... and log it
                    contentToPrepend.Add(logLinePart1);
                }

                // Errors while building or writing the entry are caught below and returned as
                // false.
                result = PrependLinesToFile(currLogFileFullName, contentToPrepend);
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Iterate through a list to inject information into a candidate logfile
        /// </summary>
        /// <param name="fullyQualified_fileName">The physical logfile path/name.</param>
        /// <param name="filePrependContent">List of one or more lines to prepend to head of logfile content.</param>
        /// <param name="maxLinesAllowedInFile">Limit of lines allowed before rolling off the last line during prepend.</param>
        /// <returns>True if the operation succeeds.</returns>
        private static bool PrependLinesToFile(string fullyQualified_fileName, List<string> filePrependContent, int maxLinesAllowedInFile = 1000)
        {
            // Rewrites the whole file with the new lines first, then the existing lines, capped at
            // maxLinesAllowedInFile items. The existing file is read fully into memory on every
            // call.
            bool result = false;
            bool fileExists = File.Exists(fullyQualified_fileName);
            string nextLine = string.Empty;
            int contentCount_effective = 0;
            int lineWriteCount = 0;

            try
            {
                List<string> outputContentList = new List<string>();

                foreach (string s in filePrependContent)
                {
                    // Trailing whitespace is trimmed and blank lines are dropped, for new and
                    // existing content alike, so blank lines never survive a rewrite.
                    nextLine = s.TrimEnd();
                    if (!string.IsNullOrWhiteSpace(nextLine))
                    {
                        outputContentList.Add(nextLine);
                    }
                }

                // Was there existing content in the log file?
                if (fileExists)
                {
                    // Read existing file name(s) output
                    using (StreamReader fileReader = new StreamReader(fullyQualified_fileName))
                    {
                        // ReadLine splits on CR, LF or CRLF. A stack trace written earlier as one
                        // item comes back as several lines, and each of them then counts toward
                        // the cap.
                        while ((nextLine = fileReader.ReadLine()) != null)
                        {
                            nextLine = nextLine.TrimEnd();
                            if (!string.IsNullOrWhiteSpace(nextLine))
                            {
                                outputContentList.Add(nextLine);
                            }
                        }
                    }
                }

                // roll off any excess lines over the alloted max
                // results is one or more new lines pretended to existing logfile,
                // or a brand new logfile
                outputContentList.TrimExcess();
                contentCount_effective = outputContentList.Count;
                // If every line was blank and no file existed, nothing is written and the method
                // returns false.
                if (contentCount_effective > 0)
                {
                    // false means overwrite, not append: the combined content replaces the old
                    // file.
                    using (StreamWriter fileWriter = new StreamWriter(fullyQualified_fileName, false))
                    {
                        StringBuilder sb1 = new StringBuilder();
                        foreach (string s in outputContentList)
                        {
                            lineWriteCount ++;

                            // The cap counts list items and drops the oldest lines. Example: 999
                            // existing lines plus 3 new items keeps the 3 new ones and the 997
                            // newest old lines. A multi-line item counts once here, so the file
                            // can exceed the cap in physical lines.
                            if (lineWriteCount > maxLinesAllowedInFile)
                            {
                                // stop using old lines, once the read has passed the new content,
                                // and has gone into the old content that has reached max lines alloted
                                // this results in rolling off older lines into a new logical file
                                break;
                            }

                            // Only the final item is written without a line break, so the file has
                            // no trailing newline.
                            if (lineWriteCount < contentCount_effective)
                            {
                                sb1.AppendLine(s);
                            }
                            else
                            {
                                sb1.Append(s);
                            }
                        }

                        // Needed when the cap ends the loop early. The last kept item was then
                        // written with AppendLine, and this strips that trailing newline.
                        nextLine = sb1.ToString().TrimEnd(Environment.NewLine.ToCharArray());
                        fileWriter.Write(nextLine);
                    }

                    // Read existing file name(s) output
                    fileExists = File.Exists(fullyQualified_fileName);
                    if (fileExists)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

    }
}
