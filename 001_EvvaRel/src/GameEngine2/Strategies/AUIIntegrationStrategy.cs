/*
 * Contract for strategies that put a list of GameObjects into a view with Attach and take them out
 * with Remove.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace GameEngine2.Strategies
{
    public abstract class AUIIntegrationStrategy : AViewStrategy
    {
        public abstract List<GameObject> AttachObjects { get; set; }
        public abstract IEnumerator Attach();
        public abstract IEnumerator Remove();
    }
}
