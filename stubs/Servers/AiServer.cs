// Stand-in for the AI services: the LLM, speech-to-text and text-to-speech.
namespace StandIn
{
    public sealed class AiServer : HttpStandIn
    {
        public AiServer(GameServer game) { }

        protected override Response Handle(Request request) => Response.Json(new { }, 404);
    }
}
