/*
 * Abstract contract for strategies that act on a list of GameObjects, with start and end index
 * properties. Each coroutine takes its settings as string parameters and covers activation, alpha,
 * fades, scale and position (set or tweened), and flashing. StopFlash is the one synchronous
 * member.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GameEngine2.Strategies 
{
    public abstract class AGameObjectListStrategy : AViewStrategy 
    {

        #region Properties
        public virtual List<GameObject> GameObjects { get; set; }
        public virtual int StartingIndex { get; set; }
        public virtual int EndingIndex { get; set; }
        #endregion

        #region Abstract Methods
        public abstract IEnumerator SetActive(string[] parameters);
        public abstract IEnumerator SetAlpha(string[] parameters);
        public abstract IEnumerator Fade(string[] parameters);
        public abstract IEnumerator SetLocalScale(string[] parameters);
        public abstract IEnumerator TweenLocalScale(string[] parameters);
        public abstract IEnumerator SetLocalPosition(string[] parameters);
        public abstract IEnumerator TweenLocalPosition(string[] parameters);
        public abstract IEnumerator Flash(string[] parameters);
        public abstract void StopFlash();
        #endregion
    }
}
