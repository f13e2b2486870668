/*
 * Plays its clip or fades all effects, then finishes at once without waiting.
 */
using System;

[Serializable]
public class SECommand : SoundCommand
{
    public override void Execute()
    {
        if (Mode == CommandMode.Play)
        {
            SoundManager.Instance.PlayEffect(Clip);
        }
        else
        {
            SoundManager.Instance.FadeEffects(FadeDuration);
        }

        IsFinished = true;
    }
}
