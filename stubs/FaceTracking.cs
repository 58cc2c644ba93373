// Stand-in for the Kinect face tracking library (Microsoft.Kinect.Toolkit.FaceTracking), which
// cannot be had here. FaceTracker.Track reads face.txt in the sensor's KINECT_STANDIN folder at
// each call: a line of two numbers is a projected point (x y, in colour-image pixels), a line of
// three integers is a triangle (indexes of points). Only the members that SuperBlade calls are here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace Microsoft.Kinect.Toolkit.FaceTracking
{
    /// <summary>Names of the face model's points; the stand-in names none.</summary>
    public enum FeaturePoint { }

    public struct FaceTriangle
    {
        public int First;
        public int Second;
        public int Third;
    }

    public class EnumIndexableCollection<TIndex, TValue>
    {
        private readonly IList<TValue> m_items;

        internal EnumIndexableCollection(IList<TValue> items)
        {
            m_items = items;
        }

        public int Count => m_items.Count;
        public TValue this[int index] => m_items[index];
    }

    public class FaceTrackFrame
    {
        internal readonly List<PointF> Points = new List<PointF>();
        internal readonly List<FaceTriangle> Triangles = new List<FaceTriangle>();

        public bool TrackSuccessful => Points.Count > 0;
        public EnumIndexableCollection<FeaturePoint, PointF> GetProjected3DShape() => new EnumIndexableCollection<FeaturePoint, PointF>(Points);
        public FaceTriangle[] GetTriangles() => Triangles.ToArray();
    }

    public class FaceTracker
    {
        private readonly string m_file;

        public FaceTracker(KinectSensor sensor)
        {
            m_file = Path.Combine(sensor.Folder, "face.txt");
        }

        /// <summary>
        /// Tracking succeeds while face.txt exists and holds points.
        /// </summary>
        public FaceTrackFrame Track(ColorImageFormat colorImageFormat, byte[] colorImage,
            DepthImageFormat depthImageFormat, short[] depthImage, Skeleton skeletonOfInterest)
        {
            var frame = new FaceTrackFrame();
            string[] lines;
            try
            {
                lines = File.ReadAllLines(m_file);
            }
            catch (IOException)
            {
                return frame;
            }
            foreach (string line in lines)
            {
                string[] n = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (n.Length == 2)
                    frame.Points.Add(new PointF(float.Parse(n[0], CultureInfo.InvariantCulture), float.Parse(n[1], CultureInfo.InvariantCulture)));
                else if (n.Length == 3)
                    frame.Triangles.Add(new FaceTriangle { First = int.Parse(n[0]), Second = int.Parse(n[1]), Third = int.Parse(n[2]) });
            }
            return frame;
        }
    }
}
