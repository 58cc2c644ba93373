using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace SuperBlade
{
    /// <summary>
    /// Writes the frames one after the other into one file with BinaryFormatter. Nothing closes
    /// the saver, so each frame is flushed to the file before OnDataRecieve returns.
    /// </summary>
    public class FileQueueSaver : IQueueSaver
    {
        private FileStream m_stream;
        private BinaryFormatter m_formatter = new BinaryFormatter();

        public FileQueueSaver(string fileName)
        {
            m_stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
        }

        public void OnDataRecieve(AbstractFrame frame)
        {
            m_formatter.Serialize(m_stream, frame);
            m_stream.Flush();
        }
    }
}
