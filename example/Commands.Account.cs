// The typed command that logs in to the game's web API.
using System;
using Project.Common;
using UnityEngine;

public static partial class Commands
{
    /// <summary>login LOGINID PASSWORD CODE: logs in through WebApiManager.AccountLogin and prints the result.</summary>
    public static void Login(string arg)
    {
        string[] words = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length != 3) throw new ArgumentException("usage: login LOGINID PASSWORD CODE");
        // The organisation's login screen, outside these scripts, puts the app in its organisation mode.
        PlayData.Instance.IsEnvisionFlag = true;
        bool done = false;
        string error = null;
        WebApiManager.AccountLoginResponse response = null;
        EngineHost.RunCoroutine(WebApiManager.Instance.AccountLogin(words[0], words[1], "", words[2],
            (res, connection) => { response = res; done = true; }, e => error = e.message));
        EngineHost.RunUntil(() => done, 70);
        Console.WriteLine(response != null
            ? $"login: ok organization {response.organizationID}, {response.affiliationList.Count} affiliation(s)"
            : "login: " + (error ?? "no answer"));
    }
}
