/*
 * An asset that holds a list of promo banner groups.
 */
using UnityEngine;
using Diag = System.Diagnostics;

public class PromoBannerData : ScriptableObject
{
    public PromoBannerGroup[] groups;
}
