/*
 * A scene singleton used by static code as a coroutine host, plus helpers for delayed actions, key
 * polling, clipboard copy, debug breaks and stopwatch timing. Instance is set by the first Awake,
 * so callers of Utility.Instance need a Utility in the scene that has already woken.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class Utility : MonoBehaviour
{
    private Utility() { }
    private void Awake()
    {
        if ( Instance == null )
        {
            Instance = this;
        }

        else if ( Instance != this )
        {
            // Destroy(this) removes only this duplicate component, not its GameObject.
            Destroy( this );
        }
    }


    /// <summary>
    /// Stays null until a Utility's Awake runs; AssetUtility starts its coroutines on it.
    /// </summary>
    public static Utility Instance { get; private set; }

    #region Time Related

    /// <summary>
    /// All actions run together, in array order, after one shared delay of time seconds in scaled
    /// time.
    /// </summary>
    public void DoActionsAfterTime( float time, params Action[] actions )
    {
        IEnumerator Routine()
        {
            yield return new WaitForSeconds( time );
            foreach ( var action in actions )
                action();
        }
        StartCoroutine( Routine() );
    }

    /// <summary>
    /// Waits only until the end of the current frame, after rendering, then runs action.
    /// </summary>
    public void DoActionAfterTime( Action action )
    {
        IEnumerator Routine()
        {
            yield return new WaitForEndOfFrame();
            action();
        }

        StartCoroutine( Routine() );
    }


    public void DoActionAfterTime( Action action, float time )
    {
        IEnumerator Routine()
        {
            yield return new WaitForSeconds( time );
            action();
        }

        StartCoroutine( Routine() );
    }

    #endregion

    #region Input
    /// <summary>
    /// Polls once per call, so it must be called every frame to react; GetKeyDown is true only in
    /// the frame the key went down.
    /// </summary>
    public void DoActionOnKeyPress( KeyCode key, Action action )
    {
        if ( Input.GetKeyDown( key ) )
        {
            print( $"Keycode:'{key}'Is Pressed" );
            action();
        }
    }
    #endregion

    #region Debugging/Editor
    public static void DebugLogBreak( object message )
    {
        Debug.Log( "Break: " + message );
        Debug.Break();
    }
    #endregion

    #region Clipboard
    public static void CopyToClipboard( string text, string successMsg = "" )
    {
        if ( string.IsNullOrEmpty( text ) )
        {
            Debug.LogError( "String to be copied cannot be null or empty" );
            return;
        }
        // TextEditor is used only to reach the system clipboard through its Copy.
        TextEditor textEditor = new TextEditor();
        textEditor.text = text;
        textEditor.SelectAll();
        textEditor.Copy();
        //output success message.
        string message = "'" + text + "' has been copied to clipboard";
        // A non-empty successMsg replaces the default message that echoes the copied text.
        if ( !string.IsNullOrEmpty( successMsg ) )
        {
            message = successMsg;
        }

        Debug.Log( message );
    }
    #endregion

    #region Stopwatch Testing
    /// <summary>
    /// Shared static timer and results, used in the order StartStopwatchClean,
    /// StopWatchStopAndRecord, PrintStopwatchResults.
    /// </summary>
    public static Stopwatch stopwatch = new Stopwatch();
    public static List<float> swResults = new List<float>();

    public static void StopWatchStopAndRecord()
    {
        // Records the whole milliseconds elapsed so far; the watch keeps running.
        swResults.Add( stopwatch.ElapsedMilliseconds );
    }
    public static void StartStopwatchClean()
    {
        stopwatch.Reset();
        stopwatch.Start();
    }

    public static void PrintStopwatchResults()
    {
        float sum = 0;
        foreach ( float i in swResults )
        {
            print( i );
            sum += i;
        }
        float average = ( sum / swResults.Count );
        Debug.Log( $"Average ={average}, sample size:{swResults.Count}" );
    }
    #endregion
}
