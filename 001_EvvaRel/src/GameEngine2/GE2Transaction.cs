/*
 * A network transaction whose JSON response body is deserialized into the current game's component
 * model rather than into a typed response object. processResponse parses the body into a JObject
 * and passes it to GE2GameManager's GameModel.ComponentModel.BeginDeserialize, together with a
 * serializer whose context exposes the response for JSONPath queries. GetResponse returns default,
 * so callers read results from the model.
 */
namespace GameEngine2
{
    public class GE2Transaction : DorveRo.Network.Transaction
    {
        public GE2Transaction(DorveRo.Network.RequestBuilder request,
            CustomRecoveryDelegate customRecovery = null) : base(request, customRecovery)
        {

        }

        /// <summary>
        /// Set before parsing starts, which limits deserialization to a single run per transaction.
        /// </summary>
        public bool hasDeserialized = false;
        /// <summary>
        /// Returns true on every path that does not throw. A null body is marked as done without
        /// touching the model.
        /// </summary>
        public bool processResponse()
        {
            if (hasDeserialized == false)
            {
                System.Diagnostics.Trace.Write("start", "perf/Network/Deserialize");

                byte[] respBody = GetResponseBody();

                if (respBody != null)
                {
                    hasDeserialized = true;

					using (Newtonsoft.Json.JsonTextReader reader = new Newtonsoft.Json.JsonTextReader(new System.IO.StreamReader(new System.IO.MemoryStream(respBody), System.Text.Encoding.UTF8)))
					{
						Newtonsoft.Json.Linq.JObject response = Newtonsoft.Json.Linq.JObject.Load(reader);
						// The same JSONPath context Transaction.GetResponse gives, which the models'
						// deserialization callbacks (Common's) query.
						Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings();
						settings.Context = new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.Persistence, new JsonPathQueryable(response));
						// Requires TransitionToGame to have created a GameModel first; otherwise
						// GameModel is null.
						GE2GameManager.GetInstance().GameModel.ComponentModel.BeginDeserialize(response, Newtonsoft.Json.JsonSerializer.Create(settings));
					}
                }
                else
                {
                    hasDeserialized = true;
                }
            }
            else
            {
                return true;
            }            

            return hasDeserialized;
        }

        public override TResponse GetResponse<TResponse>()
        {
            // Returns null for reference types and the zero value for value types, whatever the
            // body contains.
            return default(TResponse);
        }
    }
}
