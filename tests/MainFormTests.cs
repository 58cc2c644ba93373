using System;
using System.Linq;
using System.Windows.Forms;
using SuperBlade;
using Xunit;

namespace SuperBlade.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void WithNoSensorTheFormClosesAfterItsMessage()
        {
            Environment.SetEnvironmentVariable("KINECT_STANDIN", null);
            // Timer ticks run inside the modal box's message loop, so closing it lets the
            // constructor return.
            var answer = new Timer { Interval = 200 };
            answer.Tick += (s, e) => { foreach (Form box in Application.OpenForms.Cast<Form>().ToArray()) box.Close(); };
            answer.Start();
            using (var form = new MainForm())
            {
                answer.Stop();
                Assert.True(form.IsDisposed);
            }
        }
    }
}
