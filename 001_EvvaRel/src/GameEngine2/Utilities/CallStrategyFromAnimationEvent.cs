/*
 * Lets an animation event call a method on a named strategy, using an event string that holds the
 * strategy name, the method name and optional extra values separated by '|'. The strategy comes
 * from the sequence controller's strategy dictionary and the method is found by reflection.
 * Methods returning IEnumerator run as coroutines on this component. One entry point passes this
 * GameObject and the extra values as two arguments, the other passes only the extra values.
 */
using UnityEngine;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using GameEngine2;
using GameEngine2.Strategies;

namespace GameEngine2.Utilities
{
    public class CallStrategyFromAnimationEvent : MonoBehaviour
    {
        public CallStrategyFromAnimationEvent() { }

        public void StrategyFromAnimationEvent(string stringParameters)
        {
            CallMethod(stringParameters, true);
        }
        public void StrategyFromAnimationEventNoGameObject(string stringParameters)
        {
            CallMethod(stringParameters, false);
        }

        private void CallMethod(string stringParameters, bool includeGameObject)
        {
            // "Reels|Spin|a|b" gives strategy "Reels", method "Spin" and extras {"a","b"}. A
            // string without '|' has no method name, so strings[1] throws
            // IndexOutOfRangeException.
            var strings = stringParameters.Split('|');
            string strategyName = strings[0];
            string methodName = strings[1];
            var paramCount = strings.Length - 2;
            string[] extraParams = null;
            if (paramCount > 0)
            {
                extraParams = new string[paramCount];
                System.Array.Copy(strings, 2, extraParams, 0, paramCount);
            }

            var allStrategies = GE2GameManager.GetInstance().getGameController().GetSequenceController.GetStrategiesDictionay;
            if (!allStrategies.ContainsKey(strategyName))
            {
                System.Diagnostics.Trace.TraceError("No strategy with name [" + strategyName + "]");
                return;
            }

            var theStrategy = allStrategies[strategyName];

            // GetMethod by name finds public methods only, and throws AmbiguousMatchException when
            // several overloads share the name.
            MethodInfo methodInfo = theStrategy.GetType().GetMethod(methodName);

            if (methodInfo == null)
            {
                System.Diagnostics.Trace.TraceError("No method of name [" + methodName + "] in strategy [" + theStrategy.GetType().ToString() + "[");
                return;
            }

            object[] parameters = null;
            if(includeGameObject)
            {
                // The target then needs a (GameObject, string[]) signature; extraParams is null
                // when the string had no extras.
                parameters = new object[2] { this.gameObject, extraParams };
            }
            else if (extraParams != null)
            {
                // Without extras, parameters stays null, which Invoke accepts only for a method
                // that takes no parameters.
                parameters = new object[1] { extraParams };
            }



            if (methodInfo.ReturnType == typeof(IEnumerator))
            {
                // Started on this component, so the coroutine stops if this GameObject is
                // deactivated or destroyed.
                StartCoroutine(methodInfo.Invoke(theStrategy, parameters) as IEnumerator);
            }
            else
            {
                methodInfo.Invoke(theStrategy, parameters);
            }
        }

    }
}
