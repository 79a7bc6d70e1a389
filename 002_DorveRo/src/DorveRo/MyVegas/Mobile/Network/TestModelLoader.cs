/*
 * Lazily creates one shared TestModelLoader by spawning a GameObject named TestData, attaching the
 * component and caching it, then hands back that cached instance.
 */
using UnityEngine;
using DorveRo.Network;
using DorveRo.Network.Models;

namespace DorveRo.MyVegas.Mobile.Network
{
    public class TestModelLoader : MonoBehaviour
    {
        private static TestModelLoader testData;

        public static TestModelLoader GetInstance()
        {
            // Unity's overloaded null check is also true for a destroyed component, so a destroyed
            // instance gets replaced by a fresh GameObject.
            if (null == testData)
            {
                GameObject go = new GameObject("TestData");
                return testData = go.AddComponent<TestModelLoader>();
            }
            return testData;
        }
    }
}
