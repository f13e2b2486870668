// Stand-in for the recorder (NatSuite.Recorders, .Clocks, .Inputs), the video encoder: the inputs hand
// it a frame and the audio samples of each engine frame while they live, and FinishWriting writes a
// file holding their counts at a temporary path and returns that path.
using System;
using System.IO;
using System.Threading.Tasks;
using NatSuite.Recorders.Clocks;
using StandIn;
using UnityEngine;

namespace NatSuite.Recorders
{
    public class MP4Recorder
    {
        internal int frames, samples;
        readonly int width, height, frameRate;

        public MP4Recorder(int width, int height, float frameRate, int sampleRate, int channelCount, int videoBitRate, int keyframeInterval, int audioBitRate)
        {
            this.width = width; this.height = height; this.frameRate = (int)frameRate;
        }

        public Task<string> FinishWriting()
        {
            var path = Path.Combine(Path.GetTempPath(), $"recording-{Guid.NewGuid():N}.mp4");
            File.WriteAllText(path, $"{width}x{height}@{frameRate} frames:{frames} samples:{samples}\n");
            return Task.FromResult(path);
        }
    }
}

namespace NatSuite.Recorders.Clocks
{
    public class RealtimeClock
    {
    }
}

namespace NatSuite.Recorders.Inputs
{
    public abstract class RecorderInput : IDisposable
    {
        protected readonly MP4Recorder recorder;
        protected RecorderInput(MP4Recorder recorder)
        {
            this.recorder = recorder;
            Player.EndOfFrame += OnFrame;
        }
        protected abstract void OnFrame();
        public void Dispose() => Player.EndOfFrame -= OnFrame;
    }

    public class CameraInput : RecorderInput
    {
        public CameraInput(MP4Recorder recorder, RealtimeClock clock, params Camera[] cameras) : base(recorder) { }
        protected override void OnFrame() => recorder.frames++;
    }

    public class AudioInput : RecorderInput
    {
        public AudioInput(MP4Recorder recorder, RealtimeClock clock, AudioListener listener) : base(recorder) { }
        protected override void OnFrame() => recorder.samples += (int)(AudioSettings.outputSampleRate * Time.deltaTime);
    }
}
