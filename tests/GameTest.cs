using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Starts the game as the README's start command does, on a fresh scene and fresh PlayerPrefs.
/// </summary>
public abstract class GameTest
{
    protected static readonly string Replies = Path.Combine(AppContext.BaseDirectory, "replies.json");

    /// <summary>
    /// A fresh start; tutorialDone saves the tutorial as finished first, as a returning player has it.
    /// </summary>
    protected static void StartGame(bool tutorialDone = true)
    {
        Player.Reset();
        if (tutorialDone)
        {
            PlayerPrefs.SetInt("helpStepNum", (int)HelpUI.HelpState.HelpOver);
        }
        Player.Load(Replies);
        Player.Wait(1);
    }

    /// <summary>From now on the server answers key with the sample reply changed by change.</summary>
    protected static void ReplyWith(string key, Action<JToken> change)
    {
        JToken reply = JObject.Parse(File.ReadAllText(Replies))[key];
        change(reply);
        Player.Reply(key, reply.ToString());
    }

    /// <summary>The host lines since Load whose name starts with prefix.</summary>
    protected static string[] Host(string prefix)
    {
        return Player.HostLines.Where(l => l.StartsWith("host: " + prefix)).ToArray();
    }
}
