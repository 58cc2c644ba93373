/*
 * Base for the sources that feed the shared frame queue. Every appender stores the same queue
 * instance and starts paused, so nothing is enqueued until Pause is cleared. The builder overload
 * builds each frame on a pool task before enqueueing it, so frames from separate calls may arrive
 * out of call order.
 */
using System.Collections.Concurrent;
using Microsoft.Kinect;
namespace SuperBlade
{
    public abstract class QueueAppender
    {
        public QueueAppender(ref ConcurrentQueue<AbstractFrame> queue)
        {
            m_queue = queue;
            Pause = true;
        }
        protected ConcurrentQueue<AbstractFrame> m_queue;
        public abstract void Init(KinectSensor sensor); //对源做初始化

        public virtual bool Pause { get; set; }
        
        protected virtual void appendToQueue(AbstractFrame frame)
        {
            // Pause is checked at enqueue time, not when the frame was built.
            if (!Pause)
            {
                m_queue.Enqueue(frame);
            }
        }

        //如果需要重型计算，用这个函数能付给他一个线程，这样至了线程就结束了
        protected virtual async void appendToQueue(System.Func<AbstractFrame> frameBuilder)
        {
            await System.Threading.Tasks.Task.Run(() => {
                AbstractFrame frame = frameBuilder();
                appendToQueue(frame); //会自动 queue 指向的数据是线程安全的
            });
        }

        public virtual void Close()
        {

        }
        public virtual void PostInit() { }
    }
}
