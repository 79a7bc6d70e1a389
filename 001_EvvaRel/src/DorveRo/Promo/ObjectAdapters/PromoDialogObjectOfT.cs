/*
 * Base for promo dialogs tied to one controller type T: subclasses receive that controller through
 * Init and implement the build, refresh, show, hide and release steps, which return strings.
 */
using DorveRo.Promo.Controllers;

namespace DorveRo.Promo.ObjectAdapters
{
    public abstract class PromoDialogObject<T> : Dialog, IPromoObject where T : IPromoController
    {
        public IPromoObject View;

        public abstract void Init(T Controller);

        public abstract bool TestableObject();

        public abstract string Build();

        public abstract string Refresh();

        public abstract string Show();

        public abstract string Hide();

        public abstract string Release();

        protected abstract IPromoController GetController();
    }
}
