/*
 * Becomes finished when Utility's delayed action fires, WaitTime after Execute.
 */
using System;
using UnityEngine;

[Serializable]
public class WaitCommand : CommandBase
{
    [field: SerializeField]
    public float WaitTime { get; set; }

    public override void Execute()
    {
        Utility.Instance.DoActionAfterTime(() => IsFinished = true, WaitTime);
    }
}
