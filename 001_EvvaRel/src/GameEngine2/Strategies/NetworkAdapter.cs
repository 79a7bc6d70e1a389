/*
 * Sends spin, free-spin and generic requests through the NetworkController singleton; each
 * coroutine waits for the named strategy method to finish, then holds for five seconds if the
 * controller's lastEventDidFail flag is set. AddNetworkStrategies registers strategy names with
 * that same controller.
 */
using System.Collections;
using UnityEngine;
using GameEngine2;

namespace GameEngine2.Strategies
{
    /// <summary>
    /// Strategy that passes spin and generic requests directly to the NetworkController
    /// </summary>
    public class NetworkAdapter: ANetworkAdapter
    {
        /// <summary>
        /// Sent as the only parameter of SendFreeSpinRequest, so changing it through
        /// FreeSpinEndpoint redirects free spins from the default "spin".
        /// </summary>
        protected string freeSpinEndpoint = "spin";

        public string FreeSpinEndpoint
        {
            get { return freeSpinEndpoint; }
            set { freeSpinEndpoint = value; }
        }
        public override IEnumerator Spin() {
                yield return StartCoroutine(
                    NetworkController.GetInstance().processRequest("SpinNetworkStrategy","SendSpinRequest")
                );
                // The flag is read only after the request coroutine has finished, so the delay
                // follows a failure reported at that point.
                if(NetworkController.GetInstance().lastEventDidFail){
                    // Block players for a while after a failed request
                    yield return new WaitForSeconds(5.0f);
                }
                yield return null;
        }

        public override IEnumerator FreeSpin() {
                yield return StartCoroutine(
                    NetworkController.GetInstance().processRequest("SpinNetworkStrategy","SendFreeSpinRequest",
                        new [] {freeSpinEndpoint}
                    )
                );
                if(NetworkController.GetInstance().lastEventDidFail){
                    // Block players for a while after a failed request
                    yield return new WaitForSeconds(5.0f);
                }
                yield return null;
        }
        /// <summary>
        /// stringParams reach SendRequest unchanged; their meaning is defined by
        /// GenericNetworkStrategy.
        /// </summary>
        public override IEnumerator GenericRequest(string[] stringParams){
             yield return StartCoroutine(
                NetworkController.GetInstance().processRequest("GenericNetworkStrategy","SendRequest", stringParams));
            if(NetworkController.GetInstance().lastEventDidFail){
                // Block players for a while after a failed request
                yield return new WaitForSeconds(5.0f);
            }
            yield return null;
        }
       

        public override void AddNetworkStrategies(string[]  strategyNames)
        {
            // Names are added one by one in array order; a null array throws here.
            foreach(string s in strategyNames){
                NetworkController.GetInstance ().addNetworkStrategy (s);
            }
        }
    }
}
