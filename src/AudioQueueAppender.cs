/*
 * Captures microphone audio on its own thread from PostInit until Close, and appends every read to
 * one in-memory buffer. When capture ends, it enqueues the whole recording as a single AudioFrame.
 * Init must run first to store the sensor and set up the audio source. Close only raises ExitFlag,
 * which the capture loop checks between reads. When the loop ends, the thread stops the whole
 * sensor.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.Kinect;
using System.Threading;

namespace SuperBlade
{
    public class AudioQueueAppender : QueueAppender
    {
        [Serializable]
        public class AudioFrame : AbstractFrame
        {
            public byte[] RawData;
            /// <summary>
            /// Always 0 for the frame built in PostInit.
            /// </summary>
            public long Index;

            public AudioFrame(byte[] data, DateTime time, long index)
            {
                RawData = data;
                Time = time;
                Index = index;
            }
        }

        public override bool Pause
        {
            get => m_pause;
            set => m_pause = value;
        }
        private KinectAudioSource m_source;
        private KinectSensor m_sensor;
        private bool m_pause = true;                        // 是否暂停
        private bool ExitFlag = false;
        private System.IO.MemoryStream m_buffer = new System.IO.MemoryStream();
        public AudioQueueAppender(ref ConcurrentQueue<AbstractFrame> queue) : base(ref queue) {
        }

        public override void Init(KinectSensor sensor)
        {
            m_sensor = sensor;
            m_source = sensor.AudioSource;// 这个声音源，默认就会启动
            m_source.BeamAngleMode = BeamAngleMode.Manual;
            m_source.NoiseSuppression = true;
            m_source.AutomaticGainControlEnabled = true;
        }

        public override void PostInit()
        {
            Thread thread = new Thread(() =>
            {
                DateTime time_started = DateTime.Now;
                var audio_stream = m_source.Start();
                var audio_buffer = new byte[8192];
                int count;
                while (!ExitFlag)
                {
                    // Read returns up to 8192 bytes, and count can be smaller, so only the first
                    // count bytes are appended.
                    count = audio_stream.Read(audio_buffer, 0, audio_buffer.Length);
                    m_buffer.Write(audio_buffer, 0, count);
                }
                // The sensor runs until this last read has returned, and nothing reads it after.
                m_sensor.Stop();
                m_buffer.Close();
                Console.WriteLine("Write Audio Frame");
                // The frame is stamped with time_started, the moment the thread began, not when
                // the frame is built.
                appendToQueue(() => { return new AudioFrame(m_buffer.ToArray(), time_started, 0); });
            }
            );
            thread.Start();
        }
        /// <summary>
        /// This override enqueues without checking Pause. The base builder overload calls this
        /// virtual method, so the recording reaches the queue even while paused.
        /// </summary>
        protected override void appendToQueue(AbstractFrame frame)
        {
            m_queue.Enqueue(frame);
        }

        public override void Close()
        {
            ExitFlag = true;
        }

    }
}
