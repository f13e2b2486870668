using System;

/// <summary>
/// One step of a run. CommandEntryManager calls Execute, waits for IsFinished, then calls Reset so
/// the command can run again.
/// </summary>
[Serializable]
public abstract class CommandBase
{
    public bool IsFinished { get; protected set; }

    public abstract void Execute();

    public virtual void Reset()
    {
        IsFinished = false;
    }
}
