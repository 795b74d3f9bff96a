// Stand-in for the game's web API server.
namespace StandIn
{
    public sealed class GameServer : HttpStandIn
    {
        protected override Response Handle(Request request) => Response.Json(new { }, 404);
    }
}
