using PixelCrushers.DialogueSystem;

/// <summary>
/// Sequencer command AUFade(out,seconds): fades all of the run's audio out over that many seconds.
/// </summary>
public class SequencerCommandAUFade : SequencerCommand
{
    private void Start()
    {
        var duration = GetParameterAsFloat(1);

        SoundManager.Instance.FadeBGM(duration);
        SoundManager.Instance.FadeBGS(duration);
        SoundManager.Instance.FadeEffects(duration);

        Stop();
    }
}
