/*
 * Enables the 640x480 color stream. For each sensor frame set that holds a color image, it copies
 * the pixels into a serializable PictureFrame for the shared queue and passes the live frame to
 * subscribers for preview. The preview event fires whether or not the appender is paused; only the
 * enqueue obeys Pause.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.Kinect;

namespace SuperBlade
{
    public class PictureQueueAppender : QueueAppender
    {
        [Serializable]
        public class PictureFrame : AbstractFrame
        {
            public byte[] RawData;
            public long RawTimestamp;
            public PictureFrame(ColorImageFrame frame)
            {
                RawData = new byte[frame.PixelDataLength];
                RawTimestamp = frame.Timestamp;
                frame.CopyPixelDataTo(RawData);
            }
        }

        public delegate void NewPictureEventHandler(ColorImageFrame frame);
        public PictureQueueAppender(ref ConcurrentQueue<AbstractFrame> queue) : base(ref queue) { }

        public event NewPictureEventHandler NewPictureEvent;

        public override void Init(KinectSensor sensor)
        {
            // Turn on the color stream to receive color frames
            // 640x480 matches the fixed size of the preview box.
            sensor.ColorStream.Enable(ColorImageFormat.RgbResolution640x480Fps30);

            sensor.AllFramesReady += sensor_AllFramesReady;
        }

        void sensor_AllFramesReady(object sender, AllFramesReadyEventArgs e)
        {
            using (ColorImageFrame imageFrame = e.OpenColorImageFrame())
            {
                // Make sure we've received valid data
                if (imageFrame != null)
                {
                    // The pixels are copied here while the sensor frame is still open, because the
                    // builder given to appendToQueue runs later on a pool task, after the using
                    // block has disposed imageFrame.
                    PictureFrame pf = new PictureFrame(imageFrame);
                    appendToQueue(() => pf);
                    NewPictureEvent(imageFrame);
                }
            }
        }

    }
}
