using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Kinect;
using SuperBlade;
using Xunit;

namespace SuperBlade.Tests
{
    public class FaceTrackingQueueAppenderTests
    {
        [Fact]
        public void StatusFollowsTheFaceAndFramesAreQueuedOnlyWhileNotPaused()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string face = Path.Combine(dir, "face.txt");
            // Each two-number line becomes a point, for example (10,20); the three-integer line is
            // a triangle over points 0, 1 and 2.
            File.WriteAllText(face, "10 20\n30 40\n50 60\n0 1 2\n");
            System.Environment.SetEnvironmentVariable("KINECT_STANDIN", dir);
            KinectSensor sensor = KinectSensor.KinectSensors.First();
            var queue = new ConcurrentQueue<AbstractFrame>();
            var appender = new FaceTrackingQueueAppender(ref queue);
            var status = new BlockingCollection<bool>();
            appender.FaceTrackingStatusChangedEvent += success => status.Add(success);
            // The colour stream is the picture appender's, as in MainForm.
            sensor.ColorStream.Enable(ColorImageFormat.RgbResolution640x480Fps30);
            appender.Init(sensor);
            sensor.Start();

            // This waits up to 5 s for the first status change, which must be true because
            // m_tracked starts false.
            Assert.True(status.TryTake(out bool found, 5000) && found);
            // At 30 frames a second, 300 ms gives about nine successful frames, and none of them
            // may reach the queue while the appender is paused.
            System.Threading.Thread.Sleep(300);
            Assert.Empty(queue);

            appender.Pause = false;
            var watch = Stopwatch.StartNew();
            // This polls every 50 ms for up to 5 s, so a slow first frame does not fail the test.
            while (queue.IsEmpty && watch.ElapsedMilliseconds < 5000)
                System.Threading.Thread.Sleep(50);
            queue.TryDequeue(out AbstractFrame frame);
            var points = ((FaceTrackingQueueAppender.FaceTrackingFrame)frame).Points;
            Assert.Equal(new[] { 10f, 30f, 50f }, points.Select(p => p.X));
            Assert.Equal(new[] { 20f, 40f, 60f }, points.Select(p => p.Y));

            File.Delete(face);
            // With the file gone, Track catches the FileNotFoundException (an IOException) and
            // returns a frame with no points. TrackSuccessful is then false, so exactly one false
            // is raised.
            Assert.True(status.TryTake(out bool lost, 5000));
            Assert.False(lost);
        }
    }
}
