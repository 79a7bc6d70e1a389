/*
 * Asset that holds the list of store theme groups.
 */
using UnityEngine;

public class PromoStoreData : ScriptableObject
{
	public PromoStoreGroup[] groups;
}
