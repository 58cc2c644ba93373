using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SuperBlade
{
    /// <summary>
    /// The words still to record, in file order. A word stays first until a take of it is good.
    /// </summary>
    public class WordList
    {
        public static readonly WordList Instance = new WordList();
        private List<string> m_words = new List<string>();

        /// <summary>
        /// Reads the word file: UTF-8, one word a line, blank lines skipped.
        /// </summary>
        public void Init(string fileName)
        {
            m_words = File.ReadAllLines(fileName, Encoding.UTF8)
                .Select(l => l.Trim()).Where(l => l.Length != 0).ToList();
        }

        /// <summary>
        /// The next word still to record.
        /// </summary>
        public string BeginWord()
        {
            return m_words[0];
        }

        /// <summary>
        /// A good take marks the word recorded; a bad one keeps it to be recorded again.
        /// </summary>
        public void EndWord(bool ok)
        {
            if (ok)
                m_words.RemoveAt(0);
        }

        /// <summary>
        /// The number of words not yet recorded well.
        /// </summary>
        public int Count => m_words.Count;
    }
}
