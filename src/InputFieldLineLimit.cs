/*
 * Keeps an InputField to at most lineLimit lines. After each change it waits one frame so the text
 * generator can lay out the new text, then removes the last character if the line count is over
 * the limit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InputFieldLineLimit : MonoBehaviour
{
    [SerializeField] private int lineLimit = 2;
    
    private InputField inputField;
    private TextGenerator cachedTextGenerator;

    private void Awake()
    {
        inputField = GetComponent<InputField>();
        cachedTextGenerator = inputField.textComponent.cachedTextGenerator;
        inputField.onValueChanged.AddListener(CheckLineLimit);
    }

    private void CheckLineLimit(string s)
    {
        print(cachedTextGenerator.lineCount);
        print(cachedTextGenerator.lines.Count);
        StartCoroutine(RemoveOverflowRoutine());
        IEnumerator RemoveOverflowRoutine()
        {
            yield return null;
            if (cachedTextGenerator.lineCount > lineLimit)
            {
                // Only one character is removed per check, and setting text raises another change
                // event, which checks again.
                inputField.text = inputField.text.Remove(inputField.text.Length - 1);
            }
        }
    }
}
