/*
 * Issues a GET with no body to the base path, wrapped in an untyped Transaction for the caller to
 * run.
 */
namespace DorveRo.Network
{
    public class HeartbeatController : ApiController
    {
        public HeartbeatController(string path) : base(path)
        {
        }

        public Transaction GetHeartbeat()
        {
            var request = RequestBuilder.Get(GetPath());
            return new Transaction(request, null, true);
        }
    }
}
