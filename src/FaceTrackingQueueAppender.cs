/*
 * Turns each combined colour, depth and skeleton frame from the sensor into a face-tracking
 * result. Init enables the depth and skeleton streams, creates the FaceTracker and subscribes to
 * AllFramesReady, so it has to run before the sensor starts. The colour stream must be enabled
 * elsewhere, or every frame is dropped. The handler tracks the face of the first tracked skeleton
 * and raises FaceTrackingStatusChangedEvent only when success differs from the previous frame's.
 * On success it passes a serializable copy of the projected points to the base class's
 * appendToQueue and raises NewFaceTrackingEvent with the live frame.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Linq;
using Microsoft.Kinect;
using Microsoft.Kinect.Toolkit.FaceTracking;

namespace SuperBlade
{
    /// <summary>
    /// Tracks the face of the tracked skeleton, queues its projected points and tells the form
    /// when tracking is found or lost.
    /// </summary>
    public class FaceTrackingQueueAppender : QueueAppender
    {
        /// <summary>
        /// Serializable so that the BinaryFormatter in FileQueueSaver can write this frame. The
        /// points are copied into a plain PointF array, and because PointF is a struct the copy
        /// does not refer back to the FaceTrackFrame.
        /// </summary>
        [Serializable]
        public class FaceTrackingFrame : AbstractFrame
        {
            public PointF[] Points;
            public FaceTrackingFrame(FaceTrackFrame frame)
            {
                var shape = frame.GetProjected3DShape();
                Points = new PointF[shape.Count];
                for (int i = 0; i < shape.Count; ++i)
                    Points[i] = shape[i];
            }
        }

        public delegate void FaceTrackingStatusChangedHandler(bool success);
        public delegate void NewFaceTrackingEventHandler(FaceTrackFrame frame);
        public event FaceTrackingStatusChangedHandler FaceTrackingStatusChangedEvent;
        public event NewFaceTrackingEventHandler NewFaceTrackingEvent;

        private FaceTracker m_tracker;
        private bool m_tracked = false;                     // 上一帧是否跟踪到脸
        public FaceTrackingQueueAppender(ref ConcurrentQueue<AbstractFrame> queue) : base(ref queue) { }

        public override void Init(KinectSensor sensor)
        {
            // The colour stream is enabled by the picture appender.
            sensor.DepthStream.Enable(DepthImageFormat.Resolution640x480Fps30);
            sensor.SkeletonStream.Enable();
            m_tracker = new FaceTracker(sensor);

            sensor.AllFramesReady += sensor_AllFramesReady;
        }

        void sensor_AllFramesReady(object sender, AllFramesReadyEventArgs e)
        {
            using (ColorImageFrame colorFrame = e.OpenColorImageFrame())
            using (DepthImageFrame depthFrame = e.OpenDepthImageFrame())
            using (SkeletonFrame skeletonFrame = e.OpenSkeletonFrame())
            {
                // If any of the three streams is disabled, its frame is null and the whole frame
                // is skipped: no tracking, no status change and nothing queued.
                if (colorFrame == null || depthFrame == null || skeletonFrame == null)
                    return;
                byte[] color = new byte[colorFrame.PixelDataLength];
                colorFrame.CopyPixelDataTo(color);
                short[] depth = new short[depthFrame.PixelDataLength];
                depthFrame.CopyPixelDataTo(depth);
                Skeleton[] skeletons = new Skeleton[skeletonFrame.SkeletonArrayLength];
                skeletonFrame.CopySkeletonDataTo(skeletons);
                // With no tracked skeleton, faceFrame stays null, so success is false and a
                // previously found face is reported lost.
                Skeleton skeleton = skeletons.FirstOrDefault(s => s.TrackingState == SkeletonTrackingState.Tracked);

                FaceTrackFrame faceFrame = null;
                if (skeleton != null)
                    faceFrame = m_tracker.Track(colorFrame.Format, color, depthFrame.Format, depth, skeleton);
                bool success = faceFrame != null && faceFrame.TrackSuccessful;
                // m_tracked starts false, so the first successful frame raises true. Later
                // successful frames raise nothing until one fails, which raises false once.
                if (success != m_tracked)
                {
                    m_tracked = success;
                    FaceTrackingStatusChangedEvent?.Invoke(success);
                }
                if (success)
                {
                    // The copy is made before the lambda, so the lambda returns this one
                    // already-built frame and does not read faceFrame later.
                    FaceTrackingFrame ff = new FaceTrackingFrame(faceFrame);
                    appendToQueue(() => ff);
                    // Subscribers get the tracker's own FaceTrackFrame, with its triangles, not
                    // the queued point copy.
                    NewFaceTrackingEvent?.Invoke(faceFrame);
                }
            }
        }
    }
}
