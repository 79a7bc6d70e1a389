/*
 * Declares one source of paytable cards: it builds card objects from a bundle path, adds them to a
 * parent paytable dialog, and can first cache a payline layout template.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameEngine2.Strategies;

namespace GameEngine2.Strategies
{
	public abstract class APaytableDialogSubStrategy : AViewStrategy
	{
		public virtual GameObject CardObject { get; set; }

		public virtual string BundleName { get; set; }
		public virtual string PathName { get; set; }

		public abstract IEnumerator AddCards(APaytableDialogStrategy paytableDialogStrategy);
		public abstract IEnumerator CachePaylinePrefab();
	}
}
