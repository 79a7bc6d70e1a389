/*
 * Holds three settable inbox flags (open, has new messages, just closed) with no logic that reads
 * or changes them.
 */
using DorveRo.Network.Models;
using UnityEngine;
using DorveRo.MyVegas.Mobile.Meta.Events;
using DorveRo.MyVegas.Mobile.Meta.Social.Views;
using DorveRo.Social;

namespace DorveRo.MyVegas.Mobile.Meta.Social.Controllers {
	public class InboxController {
		public bool InboxIsOpen { get; set; }
		public bool HasNewMessages { get; set; }
		public bool JustClosedInbox { get; set; }

		public InboxController() {
		}
	}
}
