/*
 * Defines the serializable base frame that carries a timestamp, and the frames that mark where a
 * spoken word begins and ends in the shared stream. BeginFrame stores its word in a static slot
 * that EndFrame reads back, so each end frame names the word of the latest begin frame.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.Kinect;
using Microsoft.Kinect.Toolkit.FaceTracking;

namespace SuperBlade
{
    [Serializable]
    public class AbstractFrame
    {
        public AbstractFrame() { 
            this.Time = DateTime.Now;
        }
        public DateTime Time { get; protected set; }
    }

    static class WordSegmentHelper
    {
        public static string LastWord = null;
    }

    [Serializable]
    public class WordSegmentFrame : AbstractFrame
    {
        public enum Timing { 
            Begin,
            End
        }
        public string word;
        public Timing timing;
        public bool ok;

        public static WordSegmentFrame BeginFrame(string word)
        {
            // If EndFrame runs before any BeginFrame, its word is null.
            WordSegmentHelper.LastWord = word;
            return new WordSegmentFrame
            {
                word = word,
                timing = Timing.Begin,
                ok = true
            };
        }
        public static WordSegmentFrame EndFrame(bool ok)
        {
            return new WordSegmentFrame
            {
                word = WordSegmentHelper.LastWord,
                timing = Timing.End,
                ok = ok
            };
        }
    }
}
