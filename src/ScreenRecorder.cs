/*
 * Records the recording camera's view and its AudioListener's audio to MP4. StartRecording builds
 * the encoder from the configured size and frame rate plus the audio output settings, and the
 * camera and audio inputs share one real-time clock. StopRecording disposes the inputs, waits for
 * the file, and moves it into the capture folder under a timestamped name. StopRecording uses
 * objects that only StartRecording creates, so the two calls must alternate.
 */
using System.IO;
using NatSuite.Recorders;
using NatSuite.Recorders.Clocks;
using NatSuite.Recorders.Inputs;
using UnityEngine;

public class ScreenRecorder : MonoBehaviour
{
    [SerializeField] private int frameRate = 30;
    [SerializeField] private int videoWidth = 1920;
    [SerializeField] private int videoHeight = 1080;

    [SerializeField] private Camera recordingCam;

    private static readonly string FileName = "Recording";
    /// <summary>
    /// Recordings go to the same folder as screenshots.
    /// </summary>
    private static readonly string RecordingFolder = CaptureMenu.CaptureFolderPath;
    

    private MP4Recorder recorder;
    private CameraInput cameraInput;
    private AudioInput audioInput;

    public bool IsRecording { get; private set; }

    public void StartRecording()
    {
        IsRecording = true;
        var sampleRate = AudioSettings.outputSampleRate;
        // The channel count of each speaker mode, by its numeric value: Raw (taken as stereo), Mono,
        // Stereo, Quad, Surround, 5.1, 7.1 and Prologic.
        var channelCount = new[] { 2, 1, 2, 4, 5, 6, 8, 2 }[(int)AudioSettings.speakerMode];
        var clock = new RealtimeClock();
        // The listener must be on the recording camera's object for audio to be captured.
        var audioListener = recordingCam.GetComponent<AudioListener>();
        var videoBitRate = 10000000; // 10M
        var audioBitRate = 96000;
        recorder = new MP4Recorder(videoWidth, videoHeight, frameRate, sampleRate, channelCount, videoBitRate, 2, audioBitRate);
        cameraInput = new CameraInput(recorder, clock, recordingCam);
        audioInput = new AudioInput(recorder, clock, audioListener);
    }

    public async void StopRecording()
    {
        // The inputs are disposed before finishing, so nothing more is committed once writing
        // ends.
        audioInput.Dispose();
        cameraInput.Dispose();

        var path = await recorder.FinishWriting();
        Debug.Log($"Saved recording to: {path}");
        
        var fileName = $"{FileName}-{FileUtility.GetDateTimeSuffix()}.mp4";
        // File.Move throws if a file with the same name already exists in the folder.
        File.Move(path, $"{RecordingFolder}/{fileName}");
        
        // The method returns to its caller at the first await, so IsRecording stays true until the
        // file has been moved.
        IsRecording = false;
    }
}
