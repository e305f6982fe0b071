/*
 * Tests the live log file: only entries at or above the logger's level reach it, none after
 * StopLiveLog, and the wildcard name puts it beside the program. Dispatcher.CurrentDispatcher
 * belongs to the test thread, so AddLog adds to Lines directly.
 */
using System;
using System.IO;
using System.Windows.Threading;
using Xunit;

namespace SoftwareUpdateUtility.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void LiveLogTakesEntriesAtAndAboveTheLevelUntilStopped()
        {
            // A Guid name keeps each run's log file separate.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            Logger logger = new Logger(Dispatcher.CurrentDispatcher, (int)LogLevel.Info);

            logger.StartLiveLog(path);
            logger.AddLog(LogLevel.Verbose, "Tag", "below");
            logger.AddLog(LogLevel.Info, "Tag", "at");
            logger.AddLog(LogLevel.Error, "Tag", "above");
            logger.StopLiveLog();
            logger.AddLog(LogLevel.Error, "Tag", "after stop");

            string[] lines = File.ReadAllLines(path);
            File.Delete(path);
            // Verbose is below Info and the last entry comes after the writer is closed, so only
            // two of four lines are written.
            Assert.Equal(2, lines.Length);
            Assert.EndsWith("[Info] Tag: at", lines[0]);
            Assert.EndsWith("[Error] Tag: above", lines[1]);
        }

        [Fact]
        public void LocalLiveLogIsWrittenBesideTheProgram()
        {
            string path = Path.Combine(Common.GetSelfDirectory(), Common.szLoggerFileName);
            File.Delete(path);
            Logger logger = new Logger(Dispatcher.CurrentDispatcher, (int)LogLevel.Debug);

            logger.StartLiveLog(Common.szLoggerFileWildCard);
            logger.AddLog(LogLevel.Debug, "Tag", "local");
            logger.StopLiveLog();

            // EndsWith skips the time stamp at the front; TrimEnd drops the line break WriteLine
            // adds.
            Assert.EndsWith("[Debug] Tag: local", File.ReadAllText(path).TrimEnd());
            File.Delete(path);
        }
    }
}
