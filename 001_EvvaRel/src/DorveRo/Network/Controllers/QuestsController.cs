/*
 * Fetches the player's quest states with a GET on "QuestStates" and returns a list of
 * PlayerQuestState, passing StartUp as the second Transaction argument.
 */
using System.Collections.Generic;

namespace DorveRo.Network.Controllers
{
    using Models;

    public class QuestsController : ApiController
    {
        public QuestsController(string path) : base(path) { }

        public Transaction<List<PlayerQuestState>> GetQuestEventStates()
        {
            var builder = RequestBuilder.Get(GetPath("QuestStates"));
            return new Transaction<List<PlayerQuestState>>(builder, Slots.Bootstrap.Instance.StartUp);
        }
    }
}
