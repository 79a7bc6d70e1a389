using System;
using DorveRo;
using DorveRo.Promo.Controllers;
using UnityEngine;

namespace DorveRo.Promo.ObjectAdapters
{
    /// <summary>
    /// Base for promo dialogs; each lifecycle step returns a string, and subclasses supply the
    /// controller that backs the dialog.
    /// </summary>
    public abstract class PromoDialogObject : Dialog, IPromoObject
    {
        public IPromoObject View;//The View Script that handles the state of this visual object.

        public abstract bool TestableObject();
        protected abstract IPromoController GetController();
        public abstract String Build();
        public abstract String Refresh();
        public abstract String Show();
        public abstract String Hide();
        public abstract String Release();
    } //END CLASS
} //END NAMESPACE
