/*
 * Runs the recording window. It wires the picture, audio and face-tracking appenders to one shared
 * frame queue, starts the sensor, and drains that queue on a background thread into the savers.
 * Color frames are shown live, with face-mesh lines drawn over them. The Start button unpauses the
 * appenders, and the word button brackets each spoken word with begin and end frames. Closing the
 * form closes the appenders and lets the drain thread finish once the audio frame has been saved.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Kinect;
using Microsoft.Kinect.Toolkit.FaceTracking;
using System.Drawing;
using System.Collections.Concurrent;

namespace SuperBlade
{
    public partial class MainForm : Form
    {
        static FaceTriangle[] faceTriangles;
        EnumIndexableCollection<FeaturePoint, PointF> facePoints;
        public static IQueueSaver[] savers;

        /// <summary>
        /// Must run before the constructor, because the drain thread it starts passes every
        /// dequeued frame to each saver in this array.
        /// </summary>
        public static void Init(string binarayName)
        {
            savers = new IQueueSaver[]
            {
                new FileQueueSaver(binarayName),
            };
        }

        static bool sensorFilter(KinectSensor s) {
			return (KinectStatus.Connected == s.Status);
		}
        /// <summary>
        /// Picks the first sensor whose status is Connected, or null when none is; the constructor
        /// checks for null.
        /// </summary>
        private KinectSensor m_sensor = KinectSensor.KinectSensors.FirstOrDefault(sensorFilter);
        private ConcurrentQueue<AbstractFrame> m_frame_queue = new ConcurrentQueue<AbstractFrame>();
        System.Collections.Generic.List<QueueAppender> appenders = new System.Collections.Generic.List<QueueAppender>();

        public static bool ExitFlag = false;

        /// <summary>
        /// Set by a tracking failure or a too-short press, and cleared at each word-button press.
        /// </summary>
        private bool RecordFault = false;
        private DateTime RecordBeginTime = DateTime.Now;

        public MainForm()
        {
            InitializeComponent();

            // With no sensor, the form closes itself; Program skips Application.Run when the form
            // is already disposed.
            if (null == m_sensor)
            {
                MessageBox.Show("Error When Connect Kinect");
                Close();
                return;
            }

            //添加二进制存储状态变化事件，制作Appender
            PictureQueueAppender picApp = new PictureQueueAppender(ref m_frame_queue);
            picApp.NewPictureEvent += new PictureQueueAppender.NewPictureEventHandler(picture_NewPictureEvent);
            appenders.Add(picApp);
            appenders.Add(new AudioQueueAppender(ref m_frame_queue));
            FaceTrackingQueueAppender faceApp = new FaceTrackingQueueAppender(ref m_frame_queue);
            faceApp.FaceTrackingStatusChangedEvent += new FaceTrackingQueueAppender.FaceTrackingStatusChangedHandler(face_FaceTrackingStatusChangedEvent);
            faceApp.NewFaceTrackingEvent += new FaceTrackingQueueAppender.NewFaceTrackingEventHandler(face_NewFaceTrackingEvent);
            appenders.Add(faceApp);

            //初始化 kinect 和 传感器
            foreach (QueueAppender p in appenders)
                p.Init(m_sensor);

            //StartBack
            System.Threading.Thread backThread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(threadCallback));
            // The drain thread starts before the sensor, so it is already polling when frames
            // arrive. It is a foreground thread, so the process stays alive until it returns.
            backThread.Start(m_frame_queue);

            // Start 完后开始传数据
            m_sensor.Start();

            // 扩展内容
            m_sensor.DepthStream.Range = DepthRange.Near;
            // Near mode is set after Start. The PostInit calls below also follow Start, so the
            // audio thread opens its stream on a running sensor.
            m_sensor.SkeletonStream.EnableTrackingInNearRange = true;

            //开始 kinect
            foreach (QueueAppender p in appenders)
                p.PostInit();

            FormClosed += new FormClosedEventHandler(MainForm_FormClosed);

            // Once a second, the load label shows how many frames are waiting in the queue.
            Timer t = new Timer();
            t.Tick += new EventHandler(timer_Tick);
            t.Interval = 1000;
            t.Enabled = true;
            t.Start();
        }

        void timer_Tick(object sender, EventArgs e)
        {
            loadLabel.Text = string.Format("{0}", m_frame_queue.Count);
        }


        /// <summary>
        /// Tracking success enables the Start button. A failure marks the word being recorded as
        /// bad, since RecordFault is cleared only on the next word-button press.
        /// </summary>
        void face_FaceTrackingStatusChangedEvent(bool success)
        {
            Button.Enabled = success;
            if (!success) RecordFault = true;
        }
        
        /// <summary>
        /// Reuses the bitmap already in the preview box and overwrites it with each color frame,
        /// which replaces the face lines drawn on the previous frame. The copy writes
        /// PixelDataLength bytes straight to Scan0: 640x480 at 4 bytes per pixel is 1,228,800 bytes
        /// in 2,560-byte rows, matching a 32bpp bitmap of that size.
        /// </summary>
        private void picture_NewPictureEvent(ColorImageFrame frame)
        {
            //从 kinect 数据中恢复出 Picture
            Bitmap image = null;
            if (null == videoBox.Image)
            {
                image = new Bitmap(frame.Width, frame.Height,
                    System.Drawing.Imaging.PixelFormat.Format32bppRgb);
            }
            else {
                image = (Bitmap)videoBox.Image;
            }
            //创建缓冲器
            System.Drawing.Imaging.BitmapData bitmapdata =
                image.LockBits(new Rectangle(0, 0, frame.Width, frame.Height),
                System.Drawing.Imaging.ImageLockMode.WriteOnly,
                image.PixelFormat);
            //数据读到或写到image中
            IntPtr ptr = bitmapdata.Scan0;
            System.Runtime.InteropServices.Marshal.Copy(
                frame.GetRawPixelData(), 0, ptr, frame.PixelDataLength);
            //解锁
            image.UnlockBits(bitmapdata);

            videoBox.Image = image;
        }

        struct FaceModelTriangle
        {
            public Point P1;
            public Point P2;
            public Point P3;
        }

        /// <summary>
        /// Draws the face mesh onto the current preview image, so it relies on
        /// picture_NewPictureEvent having set videoBox.Image first. The triangle index list is
        /// fetched once and kept in a static field, while the projected points are refreshed on
        /// every call.
        /// </summary>
        private void face_NewFaceTrackingEvent(FaceTrackFrame frame)
        {
            if (null == faceTriangles) {
                faceTriangles = frame.GetTriangles();
            }
            facePoints = frame.GetProjected3DShape();

            //绘制
            var viewFacePoints = new System.Collections.Generic.List<Point>();
            var viewFaceTriangles = new System.Collections.Generic.List<FaceModelTriangle>();
            for (int i = 0; i < facePoints.Count; ++i)
            {
                // Adding 0.5 before the int cast rounds non-negative coordinates to the nearest
                // pixel: 12.6 becomes 13.1 and then 13, while 12.4 becomes 12.
                viewFacePoints.Add(new Point
                {
                    X = (int)(facePoints[i].X + 0.5f),
                    Y = (int)(facePoints[i].Y + 0.5f)
                });
            }
            foreach (var t in faceTriangles)
            {
                FaceModelTriangle tri = new FaceModelTriangle();
                // First, Second and Third are indexes into the projected point list.
                tri.P1 = viewFacePoints[t.First];
                tri.P2 = viewFacePoints[t.Second];
                tri.P3 = viewFacePoints[t.Third];
                viewFaceTriangles.Add(tri);
            }
            using (Graphics g = Graphics.FromImage(videoBox.Image))
            using (Pen pen = new Pen(Brushes.LightYellow, 1.0f))
            {
                for (int i = 0; i < viewFaceTriangles.Count; ++i) {
                    g.DrawLine(pen, viewFaceTriangles[i].P1, viewFaceTriangles[i].P2);
                    g.DrawLine(pen, viewFaceTriangles[i].P3, viewFaceTriangles[i].P2);
                    g.DrawLine(pen, viewFaceTriangles[i].P1, viewFaceTriangles[i].P3);
                }
            }
            // The image object itself is unchanged, so Invalidate is what makes the box repaint.
            videoBox.Invalidate();
        }

        /// <summary>
        /// Closing the audio appender ends its capture loop, which then enqueues the full
        /// recording. Setting ExitFlag lets the drain thread stop once that frame has been saved
        /// and the queue is empty.
        /// </summary>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            foreach (var a in appenders)
                a.Close();
            ExitFlag = true;
        }

        private bool audio_founded = false;
        /// <summary>
        /// Hands each dequeued frame to every saver in order. When the queue is empty, it sleeps
        /// 500 ms between polls while running. After ExitFlag is set, it returns only once an audio
        /// frame has passed through, since that frame is enqueued only after the form closes.
        /// </summary>
        private void threadCallback(object obj)
        {
            var queue = (ConcurrentQueue<AbstractFrame>)obj;
            while (true)
            {
                AbstractFrame b_frame;
                if (queue.TryDequeue(out b_frame))
                {
                    foreach (IQueueSaver saver in savers)
                    {
                        saver.OnDataRecieve(b_frame);
                        if (b_frame is AudioQueueAppender.AudioFrame)
                        {
                            audio_founded = true;
                        }
                    }
                }
                else {
                    if (!ExitFlag) { 
                        System.Threading.Thread.Sleep(500);
                    }
                    else
                    {
                        if (audio_founded)
                            return;
                    }
                }
            }
        }


        private void Button_Click(object sender, EventArgs e)
        {
            string name = ((Button)sender).Text;
            // Start and Stop are told apart by the button text. Stop pauses every appender and
            // closes the form, which runs MainForm_FormClosed.
            if (name.Equals("Start"))
            {
                // 设置 Kinect 数据处理器，开始状态
                foreach (QueueAppender p in appenders)
                    p.Pause = false;

                //Change Button State
                Button.Text = "Stop";
                // Word recording becomes possible only once the appenders are unpaused.
                wordBtn.Enabled = true;
            }
            else { 
                // 停止发送数据
                foreach (QueueAppender p in appenders)
                    p.Pause = true;

                //Change Button State
                Button.Text = "Start";
                Close();
            }
        }

        /// <summary>
        /// Asks the word list for the next word, shows it, and clears the fault flag. It then
        /// enqueues a begin frame straight onto the queue, bypassing the appenders' Pause check.
        /// The press time starts the duration measured on release.
        /// </summary>
        private void wordBtn_MouseDown(object sender, MouseEventArgs e)
        {
            string name = WordList.Instance.BeginWord();
            Button button = (Button)sender;
            button.Text = name;
            RecordFault = false;

            m_frame_queue.Enqueue(WordSegmentFrame.BeginFrame(name));
            RecordBeginTime = DateTime.Now;
        }

        private void wordBtn_MouseUp(object sender, MouseEventArgs e)
        {
            Button button = (Button)sender;
            TimeSpan v = DateTime.Now - RecordBeginTime;
            if (!RecordFault)
            {
                // A press held 800 ms gives TotalMilliseconds of 800, which is under 1000, so the
                // word is marked bad; a 1500 ms press passes. A fault already set by a tracking
                // failure is kept.
                RecordFault = v.TotalMilliseconds < 1000; //小于1秒就认为识别错误
            }
            // The word list and the end frame receive the same outcome.
            WordList.Instance.EndWord(!RecordFault);
            m_frame_queue.Enqueue(WordSegmentFrame.EndFrame(!RecordFault));

            if (RecordFault)
            {
                button.Text = "录制效果不好，这个词会被重新录";
            }
            else {
                int leftCount = WordList.Instance.Count;
                // When the word list's Count reaches zero, the button shows the finished text and
                // is disabled.
                if (leftCount != 0)
                {
                    button.Text = string.Format("还有{0}个词", leftCount);
                }
                else
                {
                    button.Text = "完成";
                    button.Enabled = false;
                }
            }
        }
    }
}
