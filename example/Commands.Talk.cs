// The typed command that speaks into the AI talk screen's microphone.
using System;
using Project.Common;
using UnityEngine;

public static partial class Commands
{
    /// <summary>say TEXT: waits (up to 30 s) for the mic to open, then says TEXT into it; with no
    /// text, speech that holds no words. In push-to-talk the send button then ends the answer.</summary>
    public static void Say(string text)
    {
        if (!EngineHost.RunUntil(() => JuliusManager.GetStatus() == JuliusManager.Status.Start, 30) || !JuliusManager.Speak(text))
            throw new InvalidOperationException("the mic is not open");
    }
}
