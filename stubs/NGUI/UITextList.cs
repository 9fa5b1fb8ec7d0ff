// Stand-in for NGUI (third-party Unity UI asset): UITextList, keeps the last paragraphs and shows them in its label.
using System.Collections.Generic;
using UnityEngine;

public class UITextList : MonoBehaviour
{
    public UILabel textLabel;
    public int paragraphHistory = 100;
    public List<string> paragraphs = new List<string>();

    public void Add(string text)
    {
        paragraphs.Add(text);
        if (paragraphs.Count > paragraphHistory)
            paragraphs.RemoveAt(0);
        if (textLabel != null)
            textLabel.text = string.Join("\n", paragraphs.ToArray());
    }
}
