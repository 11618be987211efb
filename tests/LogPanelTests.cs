/*
 * Checks that a log panel capped at three lines writes into a TextMeshProUGUI, joining lines with
 * newlines and colour tags, dropping the oldest, clearing, and reversing the order when the newest
 * go on top.
 */
using TMPro;
using UnityEngine;
using Xunit;

public class LogPanelTests : SceneTest
{
    static (LogPanelController, TextMeshProUGUI) Panel(bool newestAtBottom)
    {
        var go = new GameObject("LogPanel");
        var text = go.AddComponent<TextMeshProUGUI>();
        var panel = go.AddComponent<LogPanelController>().Set("display", text).Set("maxLines", 3)
            .Set("newestAtBottom", newestAtBottom);
        return (panel, text);
    }

    [Fact]
    public void LinesAreJoinedWithColourTagsAndTheOldestDropped()
    {
        var (panel, text) = Panel(true);
        panel.AddLine("one");
        // Channels are clamped to 0..1 and rounded to 0..255, alpha included.
        panel.AddLine("two", new Color(2f, 0.5f, -1f, 0.25f));
        Assert.Equal("one\n<color=#FF800040>two</color>", text.text);

        panel.AddLine("three");
        // The fourth line passes maxLines of 3, so "one" is dropped and the tagged line now comes
        // first.
        panel.AddLine("four");
        Assert.Equal("<color=#FF800040>two</color>\nthree\nfour", text.text);

        panel.Clear();
        Assert.Equal("", text.text);
        panel.AddLine("five");
        Assert.Equal("five", text.text);
    }

    [Fact]
    public void NewestAtTopIsTheSameTextReversed()
    {
        var (panel, text) = Panel(false);
        foreach (var line in new[] { "one", "two", "three", "four" }) panel.AddLine(line);
        // Only the last three of the four lines are kept, listed newest first.
        Assert.Equal("four\nthree\ntwo", text.text);
    }
}
