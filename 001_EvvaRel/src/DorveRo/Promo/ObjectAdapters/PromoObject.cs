/*
 * Base MonoBehaviour for promo objects that are not dialogs; subclasses implement the build, show,
 * hide, refresh and release steps and expose their controller.
 */
using DorveRo.Promo.Controllers;
using UnityEngine;

namespace DorveRo.Promo.ObjectAdapters
{
    public abstract class PromoObject : MonoBehaviour, IPromoObject
    {
        public IPromoObject View;

        public abstract bool TestableObject();
        
        public abstract string Build();

        public abstract string Refresh();

        public abstract string Show();

        public abstract string Hide();

        public abstract string Release();

        protected abstract IPromoController GetController();
    }
}
