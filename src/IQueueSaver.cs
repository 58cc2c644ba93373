namespace SuperBlade
{
    /// <summary>
    /// Receives every frame that the saver thread takes off the shared queue.
    /// </summary>
    public interface IQueueSaver
    {
        void OnDataRecieve(AbstractFrame frame);
    }
}
