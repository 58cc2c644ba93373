/*
 * Writes three frames through FileQueueSaver and reads them back in order with a separate
 * BinaryFormatter, checking their fields and that no bytes follow. The assembly attribute runs the
 * tests one at a time because they share WordList.Instance and the process-wide KINECT_STANDIN
 * variable.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using SuperBlade;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SuperBlade.Tests
{
    public class FileQueueSaverTests
    {
        [Fact]
        public void FramesReadBackFromTheFileInOrderWithTheirFields()
        {
            string file = Path.GetTempFileName();
            var saver = new FileQueueSaver(file);
            WordSegmentFrame begin = WordSegmentFrame.BeginFrame("苹果");
            var audio = new AudioQueueAppender.AudioFrame(new byte[] { 1, 2, 3 }, new DateTime(2026, 1, 2), 7);
            // The test expects the end frame to carry the word of the preceding BeginFrame even
            // though EndFrame is given only the flag.
            WordSegmentFrame end = WordSegmentFrame.EndFrame(false);
            saver.OnDataRecieve(begin);
            saver.OnDataRecieve(audio);
            saver.OnDataRecieve(end);

            // FileShare.ReadWrite is needed because the saver still holds the file open for
            // writing.
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var formatter = new BinaryFormatter();
                var readBegin = (WordSegmentFrame)formatter.Deserialize(stream);
                Assert.Equal("苹果", readBegin.word);
                Assert.Equal(WordSegmentFrame.Timing.Begin, readBegin.timing);
                Assert.Equal(begin.Time, readBegin.Time);
                var readAudio = (AudioQueueAppender.AudioFrame)formatter.Deserialize(stream);
                Assert.Equal(new byte[] { 1, 2, 3 }, readAudio.RawData);
                Assert.Equal(7, readAudio.Index);
                Assert.Equal(audio.Time, readAudio.Time);
                var readEnd = (WordSegmentFrame)formatter.Deserialize(stream);
                Assert.Equal("苹果", readEnd.word);
                Assert.Equal(WordSegmentFrame.Timing.End, readEnd.timing);
                Assert.False(readEnd.ok);
                // The three objects must use up the file exactly, so there is no extra or partial
                // record.
                Assert.Equal(stream.Length, stream.Position);
            }
        }
    }
}
