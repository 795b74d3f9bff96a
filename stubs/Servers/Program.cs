// Starts the stand-in servers on this machine and prints the host map that points the app at them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace StandIn
{
    public static class Program
    {
        public static void Main()
        {
            var game = new GameServer();
            game.Start(Port("STANDIN_GAME_PORT", 5080));
            var ai = new AiServer(game);
            ai.Start(Port("STANDIN_AI_PORT", 5081));
            Console.WriteLine("UNITY_STANDIN_HOSTS=" + string.Join(";", Hosts(game.Port, ai.Port).Select(h => h.Key + "=" + h.Value)));
            Thread.Sleep(Timeout.Infinite);
        }

        static int Port(string setting, int port)
            => int.TryParse(Environment.GetEnvironmentVariable(setting), out int set) ? set : port;

        /// <summary>The hosts that the app calls, each mapped to the stand-in that answers it.</summary>
        public static Dictionary<string, string> Hosts(int gamePort, int aiPort)
        {
            var hosts = new Dictionary<string, string>();
            foreach (string host in new[] { "dev-api.lesson.example", "stg-api.lesson.example", "api.lesson.example" })
                hosts[host] = "127.0.0.1:" + gamePort;
            foreach (string host in new[] { "api.openai.com", "llm-resource.openai.example", "stt-resource.cognitiveservices.example", "tts-resource.cognitiveservices.example" })
                hosts[host] = "127.0.0.1:" + aiPort;
            return hosts;
        }
    }
}
