/*
 * Keeps a rolling list of rich-text lines and rewrites the whole TextMeshProUGUI text after every
 * addition. Colored lines are wrapped in TMP color tags before they are stored. Once more than
 * maxLines are stored the oldest are dropped, and Rebuild joins the rest oldest-first or
 * newest-first.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;

/// <summary>
/// Log panel that prints rich-text lines to a TextMeshProUGUI.
/// Supports color tags.
/// </summary>
public class LogPanelController : MonoBehaviour
{
    [Header("Display")]
    [SerializeField] TextMeshProUGUI display;

    [Header("Settings")]
    [Tooltip("Max visible lines before oldest lines start scrolling off")]
    [SerializeField] int maxLines = 30;

    [Tooltip("If true, newest lines appear at the bottom. If false, at the top.")]
    [SerializeField] bool newestAtBottom = true;

    private readonly List<string> lines = new List<string>();

    /// <summary>Add a plain text line.</summary>
    public void AddLine(string text)
    {
        AppendLine(text);
    }

    /// <summary>Add a colored line.</summary>
    public void AddLine(string text, Color color)
    {
        // The RGBA hex includes alpha, so opaque red becomes FF0000FF. The text itself is not
        // escaped, so any tags inside it are interpreted too.
        string hex = ColorUtility.ToHtmlStringRGBA(color);
        AppendLine("<color=#" + hex + ">" + text + "</color>");
    }

    /// <summary>Clear all lines.</summary>
    public void Clear()
    {
        lines.Clear();
        if (display != null) display.text = "";
    }

    private void AppendLine(string richLine)
    {
        lines.Add(richLine);
        while (lines.Count > maxLines) lines.RemoveAt(0);
        Rebuild();
    }

    void Rebuild()
    {
        // Without a display the lines are still stored and trimmed. They appear once a display is
        // assigned and another line is added.
        if (display == null) return;

        if (newestAtBottom)
        {
            display.text = string.Join("\n", lines);
        }
        else
        {
            StringBuilder sb = new StringBuilder();
            for (int i = lines.Count - 1; i >= 0; i--)
            {
                sb.Append(lines[i]).Append(i > 0 ? "\n" : "");
            }
            display.text = sb.ToString();
        }
    }
}
