// Stand-in for the Kinect v1 sensor (Microsoft.Kinect), which cannot be had here. It plays the
// folder named by the environment variable KINECT_STANDIN: color.png as the colour camera,
// audio.raw (16 kHz, 16-bit mono PCM) as the microphone array, all-zero depth and one tracked
// skeleton. Only the members that SuperBlade calls are here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Microsoft.Kinect
{
    public enum KinectStatus { Connected }
    public enum ColorImageFormat { RgbResolution640x480Fps30 }
    public enum DepthImageFormat { Resolution640x480Fps30 }
    public enum DepthRange { Near }
    public enum BeamAngleMode { Manual }
    public enum SkeletonTrackingState { Tracked }

    /// <summary>
    /// Stand-in sensor that plays the folder named by KINECT_STANDIN.
    /// </summary>
    public class KinectSensor
    {
        /// <summary>
        /// One connected sensor while KINECT_STANDIN names a folder that exists, none otherwise.
        /// </summary>
        public static List<KinectSensor> KinectSensors
        {
            get
            {
                var sensors = new List<KinectSensor>();
                string folder = Environment.GetEnvironmentVariable("KINECT_STANDIN");
                if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                    sensors.Add(new KinectSensor(folder));
                return sensors;
            }
        }

        internal readonly string Folder;
        /// <summary>
        /// This is always Connected here, while a real sensor's Status follows the device's state.
        /// </summary>
        public KinectStatus Status => KinectStatus.Connected;
        public ColorImageStream ColorStream { get; } = new ColorImageStream();
        public DepthImageStream DepthStream { get; } = new DepthImageStream();
        public SkeletonStream SkeletonStream { get; } = new SkeletonStream();
        public KinectAudioSource AudioSource { get; }
        public event EventHandler<AllFramesReadyEventArgs> AllFramesReady;
        private volatile bool m_running;

        private KinectSensor(string folder)
        {
            Folder = folder;
            AudioSource = new KinectAudioSource(Path.Combine(folder, "audio.raw"));
        }

        /// <summary>
        /// Raises AllFramesReady 30 times a second, posted to the context that is current here,
        /// from a background thread that does not keep the process alive.
        /// </summary>
        public void Start()
        {
            byte[] pixels = ReadColor(Path.Combine(Folder, "color.png"));
            SynchronizationContext context = SynchronizationContext.Current ?? new SynchronizationContext();
            DateTime started = DateTime.Now;
            m_running = true;
            var thread = new Thread(() =>
            {
                while (m_running)
                {
                    long timestamp = (long)(DateTime.Now - started).TotalMilliseconds;
                    context.Post(_ => AllFramesReady?.Invoke(this, new AllFramesReadyEventArgs(this, pixels, timestamp)), null);
                    Thread.Sleep(1000 / 30);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Stops raising AllFramesReady.
        /// </summary>
        public void Stop()
        {
            m_running = false;
        }

        /// <summary>
        /// color.png scaled to 640x480 as 32-bit BGRX pixels; black when there is no such file.
        /// </summary>
        private static byte[] ReadColor(string file)
        {
            var pixels = new byte[640 * 480 * 4];
            if (!File.Exists(file))
                return pixels;
            using (Image source = Image.FromFile(file))
            using (var bitmap = new Bitmap(640, 480, PixelFormat.Format32bppRgb))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.DrawImage(source, 0, 0, 640, 480);
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, 640, 480), ImageLockMode.ReadOnly, PixelFormat.Format32bppRgb);
                Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                bitmap.UnlockBits(data);
            }
            return pixels;
        }
    }

    public class AllFramesReadyEventArgs : EventArgs
    {
        private readonly KinectSensor m_sensor;
        private readonly byte[] m_pixels;
        private readonly long m_timestamp;

        internal AllFramesReadyEventArgs(KinectSensor sensor, byte[] pixels, long timestamp)
        {
            m_sensor = sensor;
            m_pixels = pixels;
            m_timestamp = timestamp;
        }

        /// <summary>
        /// Each frame is null while its stream is not enabled.
        /// </summary>
        public ColorImageFrame OpenColorImageFrame() => m_sensor.ColorStream.Enabled ? new ColorImageFrame(m_pixels, m_timestamp) : null;
        public DepthImageFrame OpenDepthImageFrame() => m_sensor.DepthStream.Enabled ? new DepthImageFrame() : null;
        public SkeletonFrame OpenSkeletonFrame() => m_sensor.SkeletonStream.Enabled ? new SkeletonFrame() : null;
    }

    public class ColorImageStream
    {
        internal bool Enabled;
        public void Enable(ColorImageFormat format) { Enabled = true; }
    }

    public class DepthImageStream
    {
        internal bool Enabled;
        public DepthRange Range { get; set; }
        public void Enable(DepthImageFormat format) { Enabled = true; }
    }

    public class SkeletonStream
    {
        internal bool Enabled;
        public bool EnableTrackingInNearRange { get; set; }
        public void Enable() { Enabled = true; }
    }

    public class ColorImageFrame : IDisposable
    {
        private readonly byte[] m_pixels;

        internal ColorImageFrame(byte[] pixels, long timestamp)
        {
            m_pixels = pixels;
            Timestamp = timestamp;
        }

        public int Width => 640;
        public int Height => 480;
        public ColorImageFormat Format => ColorImageFormat.RgbResolution640x480Fps30;
        public int PixelDataLength => m_pixels.Length;
        /// <summary>Milliseconds since the sensor started.</summary>
        public long Timestamp { get; }
        public void CopyPixelDataTo(byte[] pixelData) => Array.Copy(m_pixels, pixelData, m_pixels.Length);
        public byte[] GetRawPixelData() => m_pixels;
        /// <summary>
        /// This does nothing here; the real frame's Dispose releases the frame's buffer.
        /// </summary>
        public void Dispose() { }
    }

    public class DepthImageFrame : IDisposable
    {
        public DepthImageFormat Format => DepthImageFormat.Resolution640x480Fps30;
        public int PixelDataLength => 640 * 480;
        /// <summary>
        /// The buffer is cleared to zeros here, whereas a real frame copies measured depth.
        /// </summary>
        public void CopyPixelDataTo(short[] pixelData) => Array.Clear(pixelData, 0, PixelDataLength);
        public void Dispose() { }
    }

    public class Skeleton
    {
        /// <summary>
        /// This is always Tracked here; on a real skeleton the state comes from the tracker and can
        /// be NotTracked or PositionOnly.
        /// </summary>
        public SkeletonTrackingState TrackingState => SkeletonTrackingState.Tracked;
    }

    public class SkeletonFrame : IDisposable
    {
        /// <summary>
        /// There is one slot here, where the real Kinect v1 frame gives six, and that slot always
        /// holds a tracked skeleton.
        /// </summary>
        public int SkeletonArrayLength => 1;
        public void CopySkeletonDataTo(Skeleton[] skeletonData) { skeletonData[0] = new Skeleton(); }
        public void Dispose() { }
    }

    public class KinectAudioSource
    {
        private readonly string m_file;

        internal KinectAudioSource(string file)
        {
            m_file = file;
        }

        public BeamAngleMode BeamAngleMode { get; set; }
        public bool NoiseSuppression { get; set; }
        public bool AutomaticGainControlEnabled { get; set; }

        /// <summary>
        /// Gives audio.raw at real-time pace, then silence; silence alone when there is no file.
        /// </summary>
        public Stream Start() => new AudioStream(File.Exists(m_file) ? File.ReadAllBytes(m_file) : new byte[0]);

        private class AudioStream : Stream
        {
            private const int BytesPerSecond = 16000 * 2;
            private readonly byte[] m_data;
            private readonly DateTime m_started = DateTime.Now;
            private long m_position;

            public AudioStream(byte[] data)
            {
                m_data = data;
            }

            /// <summary>
            /// Blocks until the requested bytes are due.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count)
            {
                long due = m_position + count;
                TimeSpan wait = m_started.AddSeconds((double)due / BytesPerSecond) - DateTime.Now;
                if (wait > TimeSpan.Zero)
                    Thread.Sleep(wait);
                Array.Clear(buffer, offset, count);
                if (m_position < m_data.Length)
                    Array.Copy(m_data, m_position, buffer, offset, Math.Min(count, m_data.Length - m_position));
                m_position = due;
                return count;
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => m_position; set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }
    }
}
