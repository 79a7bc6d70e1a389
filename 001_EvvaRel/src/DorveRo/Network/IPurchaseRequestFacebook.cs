/*
 * A purchase request carrying a receipt string and client tracking info.
 */
using DorveRo.Network.Models;

namespace DorveRo.Network
{
	public interface IPurchaseRequestFacebook
	{
		string PurchaseReceipt { get; }
		KontagentClientInfo KontagentInfo { get; }
	}
}
