using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mirrors this component's enabled state onto every GameObject in Targets: enabling it activates
/// them all, and disabling it deactivates them all.
/// </summary>
public class ActivationBase : MonoBehaviour
{
    [field: SerializeField] public List<GameObject> Targets { get; private set; }

    private void OnEnable()
    {
        SetTargetsEnabled(true);
    }

    private void OnDisable()
    {
        SetTargetsEnabled(false);
    }
    
    private void SetTargetsEnabled(bool enabled)
    {
        foreach (var target in Targets)
        {
            target.SetActive(enabled);
        }
    }
}
