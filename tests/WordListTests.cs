/*
 * The first test checks WordList directly. The second presses and releases the form's word button
 * through reflection, with no pause in between, and checks that the too-short take leaves the list
 * unchanged.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using SuperBlade;
using Xunit;

namespace SuperBlade.Tests
{
    public class WordListTests
    {
        [Fact]
        public void GoodTakeRecordsTheWordAndBadTakeKeepsItFirst()
        {
            string file = Path.GetTempFileName();
            // The mixed CRLF and LF endings and the blank line must still yield exactly two words,
            // because lines are trimmed and empty ones dropped.
            File.WriteAllText(file, "苹果\r\n\r\n香蕉\n", Encoding.UTF8);
            WordList.Instance.Init(file);
            Assert.Equal(2, WordList.Instance.Count);

            Assert.Equal("苹果", WordList.Instance.BeginWord());
            // A bad take keeps the word first and the count at 2; only the good take that follows
            // removes it.
            WordList.Instance.EndWord(false);
            Assert.Equal(2, WordList.Instance.Count);
            Assert.Equal("苹果", WordList.Instance.BeginWord());
            WordList.Instance.EndWord(true);
            Assert.Equal(1, WordList.Instance.Count);
            Assert.Equal("香蕉", WordList.Instance.BeginWord());
            WordList.Instance.EndWord(true);
            Assert.Equal(0, WordList.Instance.Count);
        }

        [Fact]
        public void TakeUnderOneSecondLeavesItsWordToBeRecordedAgain()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string words = Path.Combine(dir, "word.txt");
            File.WriteAllLines(words, new[] { "苹果", "香蕉" });
            WordList.Instance.Init(words);
            // The output path sits beside the word file in the fresh temporary folder.
            MainForm.Init(words + ".bin");
            Environment.SetEnvironmentVariable("KINECT_STANDIN", dir);

            using (var form = new MainForm())
            {
                form.Show();
                var flags = BindingFlags.NonPublic | BindingFlags.Instance;
                var wordBtn = (Button)typeof(MainForm).GetField("wordBtn", flags).GetValue(form);
                var click = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
                // Mouse-down and mouse-up run back to back, so the take lasts far less than one
                // second.
                typeof(MainForm).GetMethod("wordBtn_MouseDown", flags).Invoke(form, new object[] { wordBtn, click });
                typeof(MainForm).GetMethod("wordBtn_MouseUp", flags).Invoke(form, new object[] { wordBtn, click });

                // The button must show the message saying the take was poor and the word will be
                // recorded again.
                Assert.Equal("录制效果不好，这个词会被重新录", wordBtn.Text);
                // The list is unchanged, with both words and 苹果 still first, just as after
                // EndWord(false).
                Assert.Equal(2, WordList.Instance.Count);
                Assert.Equal("苹果", WordList.Instance.BeginWord());
                form.Close();
            }
        }
    }
}
