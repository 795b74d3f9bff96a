using StandIn;
using UnityEngine;

/// <summary>The stand-in servers, started once for the test run on free ports.</summary>
public static class StandInServers
{
    public static readonly GameServer Game = new GameServer();
    public static readonly AiServer Ai = new AiServer(Game);

    static StandInServers()
    {
        Game.Start(0);
        Ai.Start(0);
    }

    /// <summary>Points the engine's web requests at the stand-ins.</summary>
    public static void Use()
    {
        EngineHost.HostMap = StandIn.Program.Hosts(Game.Port, Ai.Port);
    }
}
