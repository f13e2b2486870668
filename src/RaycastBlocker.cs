/*
 * Keeps one shared blocker object, placed just behind the latest UI target, which catches clicks
 * on everything beneath it. Targets are kept on a stack, each with its color and click action.
 * Unblocking goes back to the previous target, and when none is left the blocker is disabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RaycastBlocker : MonoBehaviour
{
    private static GameObject raycastBlocker;
    private static Image blockerImage;
    private static readonly Stack<BlockTarget> blockTargets = new Stack<BlockTarget>();
    private static Action OnClick;

    private void Awake()
    {
        // The first instance becomes the shared blocker and starts disabled; any later instance
        // destroys itself.
        if (raycastBlocker == null)
        {
            raycastBlocker = gameObject;
            blockerImage = raycastBlocker.GetComponent<Image>();
            Disable();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private static void SetAt(Transform trans, Color color, Action onClick = null)
    {
        raycastBlocker.transform.SetParent(null);
        raycastBlocker.SetActive(true);
        
        // Taking the target's sibling index moves the target up one, so the blocker is drawn just
        // behind it and in front of earlier siblings.
        raycastBlocker.transform.SetParent(trans.parent);
        var index = trans.GetSiblingIndex();
        raycastBlocker.transform.SetSiblingIndex(index);
        OnClick = onClick;
        blockerImage.color = color;
    }

    public static void Disable()
    {
        raycastBlocker.transform.SetParent(null);
        raycastBlocker.SetActive(false);
        OnClick = null;
        blockerImage.color = Color.clear;
        // Disable empties the whole stack, not just the top entry.
        blockTargets.Clear();
    }

    public void OnRaycastBlockerClicked()
    {
        OnClick?.Invoke();
    }

    public static void UnblockCurrentTarget()
    {
        // With targets A then B pushed, the first call pops B and returns the blocker to A; the
        // next call disables it.
        if (blockTargets.Count > 1)
        {
            blockTargets.Pop();
            var target = blockTargets.Peek();
            SetAt(target.Target, target.Color, target.OnBlockerClicked);
        }
        else
        {
            Disable();
        }
    }

    public static void SetNewTarget(Transform targetTrans, Action onClick = null)
    {
        // Reuses the blocker's current color, which is clear after Disable.
        var color = blockerImage.color;
        SetNewTarget(targetTrans, color, onClick);
    }
    
    public static void SetNewTarget(Transform targetTrans, Color color, Action onClick = null)
    {
        SetAt(targetTrans, color, onClick);
        var target = new BlockTarget(targetTrans, onClick, color);
        // The entry is pushed after the blocker moves, so the stack top always matches where it is
        // now.
        blockTargets.Push(target);
    }

    public static void Test_PrintTargets()
    {
        foreach (var item in blockTargets)
        {
            print(item.Target.name);
        }
    }
    
    private class BlockTarget
    {
        public Transform Target { get; }
        
        public Color Color { get; }
        
        public Action OnBlockerClicked { get; }
        
        public BlockTarget(Transform target, Action onClicked, Color color)
        {
            Target = target;
            OnBlockerClicked = onClicked;
            Color = color;
        }
    }
}
