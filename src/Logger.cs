/*
 * Buffers formatted log lines in memory and appends them to a file from a background thread.
 * AddLog queues lines under a lock. The writer thread swaps the queue out under the same lock and
 * writes outside it, so producers never wait on file I/O. The level methods filter by s_logLevel
 * and forward to ReportAgent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace AlriRia {
    public class Logger {
        public enum ELogLevel {
            ALL,
            INFO,
            NOTICE,
            WARN,
            ERROR,
            /// <summary>
            /// OFF sits above every other level, so every level compares below it and is filtered
            /// out.
            /// </summary>
            OFF = 0xFF
        }

        private static Thread s_writeThread = null;

        private static ELogLevel s_logLevel = ELogLevel.ALL;

        private static string s_logFileName = "krApp.log";

        private static object s_writeLock = new object();

        private static List<string> s_messages = new List<string>();

        private static bool s_stop = false;

        /// <summary>
        /// Only the first call creates the writer thread; lines added before Start stay queued
        /// until the thread runs.
        /// </summary>
        public static void Start() {
            if (s_writeThread == null) {
                s_writeThread = new Thread(ProcessWrite);
                s_writeThread.Start();
            }
        }

        /// <summary>
        /// Only sets the flag; the write loop exits at the end of the first pass that leaves the
        /// queue empty.
        /// </summary>
        public static void Stop() {
            if (s_writeThread != null) {
                s_stop = true;
            }
        }

        /// <summary>
        /// An empty name falls back to the assembly name plus ".log"; an invalid name is ignored
        /// and the current file name is kept.
        /// </summary>
        public static void SetLogFileName(string fileName = null) {
            if (string.IsNullOrEmpty(fileName)) {
                fileName = $"{Assembly.GetExecutingAssembly().GetName().Name}.log";
            }

            if (!Utility.IsValidFileName(fileName)) {
                return;
            }

            s_logFileName = fileName;
        }

        public const string TAG_INFO = "  INFO";
        public const string TAG_NOTICE = "NOTICE";
        public const string TAG_WARN = "  WARN";
        public const string TAG_ERROR = " ERROR";

        public static void AddLog(string tag, string formatString, params object[] param) {
            string message;
            // A format string that does not match its arguments falls back to the raw format
            // string; without arguments, braces are never interpreted.
            if (param.Length > 0) {
                try {
                    message = string.Format(formatString, param);
                }
                catch (Exception) {
                    message = formatString;
                }
            }
            else {
                message = formatString;
            }

            // Lines take the form [yyyy-MM-ddTHH:mm:ss][TAG]message; the tags are padded to six
            // characters so the columns line up.
            var now = DateTime.Now.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss");
            var line = $"[{now}][{tag}]{message}";
            lock (s_writeLock) {
                s_messages.Add(line);
            }
        }

        private static void ProcessWrite() {
            do {
                // Polls every millisecond. The loop body always runs at least once, and the stop
                // flag is checked only at the end of each pass; after Stop, the loop goes on until
                // the queue is empty.
                Thread.Sleep(1);
                if (s_messages.Count <= 0) continue;
                List<string> lines;
                lock (s_writeLock) {
                    // Swapping the list reference under the lock hands the whole batch to the
                    // writer and gives producers a fresh list.
                    lines = s_messages;
                    s_messages = new List<string>();
                }

                try {
                    File.AppendAllLines(s_logFileName, lines);
                }
                catch (Exception) {
                    // A log file that cannot be written loses this batch; the writer goes on.
                }
            } while (!s_stop || s_messages.Count > 0);
        }

        public static void Info(string format, params object[] param) {
            // A message passes when its level is at or above s_logLevel; with the default ALL,
            // every level passes.
            if (ELogLevel.INFO < s_logLevel) return;
            ReportAgent.Info(format, param);
        }

        public static void Notice(string format, params object[] param) {
            if (ELogLevel.NOTICE < s_logLevel) return;
            ReportAgent.Notice(format, param);
        }

        public static void Warn(string format, params object[] param) {
            if (ELogLevel.WARN < s_logLevel) return;
            ReportAgent.Warn(format, param);
        }

        public static void Error(string format, params object[] param) {
            if (ELogLevel.ERROR < s_logLevel) return;
            ReportAgent.Error(format, param);
        }
    }
}
