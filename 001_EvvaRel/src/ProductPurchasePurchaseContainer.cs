/*
 * Holds a purchased product, a consume callback and a recovery event that starts as an empty
 * handler, so OnRecoveredProductUpdated needs no null check.
 */
using System;
using UnityEngine.Purchasing;

public class ProductPurchasePurchaseContainer
{
    public Product             product;
    public event Action        recoveredProductUpdated = () => { };

    public Action              consume;

    public void ClearRecoveredProductUpdated()
    {
        this.recoveredProductUpdated = () => { };
    }

    public void OnRecoveredProductUpdated()
    {
        this.recoveredProductUpdated();
    }
}
