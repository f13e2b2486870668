/*
 * Adds Ctrl+B bold toggling to a TMP input field. Turning bold on inserts an empty bold tag pair
 * at the string position and moves the position inside it. Turning it off moves the position past
 * the closing tag. boldOn records which state the next Ctrl+B switches to.
 */
using System;
using TMPro;
using UnityEngine;

public class RichTextInputHandler : MonoBehaviour
{
    private TMP_InputField inputField;

    private bool boldOn;
    /// <summary>
    /// The string index where the tags were inserted, or -1 while bold is off.
    /// </summary>
    private int currentTagIndex = -1;
    private int caretPos;
    private int lastCaretPos;

    private void Awake()
    {
        inputField = GetComponent<TMP_InputField>();
        inputField.onValidateInput += (input, charIndex, addedChar) => 
        {
            return ValidateChar(addedChar);
        };


        inputField.onValueChanged.AddListener(a =>
        {
            ValueChangeCheck();
        });
    }

    private void ValueChangeCheck()
    {
    }
    
    char ValidateChar(char charToValidate) 
    {
        return charToValidate;
    }
    
    void Start()
    {
        
    }

    void Update()
    {
        // Acts only while the field has focus and left Control is held as B goes down.
        if (inputField.isFocused && Input.GetKeyDown(KeyCode.B) && Input.GetKey(KeyCode.LeftControl))
        {
            print("b pressed");
            SetBold(!boldOn);
        }
        
        if (Input.GetKeyDown(KeyCode.F6))
        {
            TEST_PrintCaretPos();
        }
    }

    public void TEST_PrintCaretPos()
    {
        print($"caretPos: {inputField.caretPosition}");
        print($"stringPos: {inputField.stringPosition}");
        print($"tagIndex: {currentTagIndex}");
    }
    
    void SetBold(bool isBold)
    {
        string boldTags = "<b></b>";
        var currentCaretPos = inputField.caretPosition;
        var currentStringPos = inputField.stringPosition;
        

        
        if (isBold)
        {
            caretPos = inputField.caretPosition;
            currentTagIndex = currentStringPos;
            
            
            // The string position indexes the raw text, tags included, so the insert lands at the
            // right spot even when earlier tags are present.
            inputField.text = inputField.text.Insert(currentStringPos, boldTags);
            
            print(currentStringPos);
            print(inputField.text.IndexOf(boldTags));
            
            // "<b>" is three characters, so inserting at 5 in "hello" gives "hello<b></b>" with
            // the position at 8, between the tags.
            inputField.stringPosition += 3;
            boldOn = true;
            
            TEST_PrintCaretPos();
        }
        else
        {
            // "</b>" is four characters, so this steps the position over the closing tag, leaving
            // later typing outside the bold run.
            inputField.stringPosition += 4;
            inputField.caretPosition = inputField.stringPosition;
            boldOn = false;
            currentTagIndex = -1;
            TEST_PrintCaretPos();
        }
    }
}
