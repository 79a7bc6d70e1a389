/*
 * Hands the EventManager singleton to Ninject for IEventManager requests. It caches the singleton
 * if one exists at construction, otherwise it looks again on each request, and it returns null
 * until one exists.
 */
using Ninject.Activation;
using Ninject.Syntax;
using System;

namespace DorveRo.DI.Utils {

    public class EventManagerProvider : Provider<IEventManager> {

        private IEventManager _eventManager;

        public EventManagerProvider() {
            if(EventManager.GetInstance() != null) {
                _eventManager = EventManager.GetInstance();
            }
        }

        protected override IEventManager CreateInstance(IContext context) {
            Type type = context.Request.Service;
            
            if(type == typeof(IEventManager) && _eventManager == null && EventManager.GetInstance() != null) {
                _eventManager = EventManager.GetInstance();
            }

            return _eventManager;
        }

    }
}
