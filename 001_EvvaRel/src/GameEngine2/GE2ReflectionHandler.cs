/*
 * Resolves a type from its name by passing the name straight to TypeUtils.GetType.
 */
using System;

namespace GameEngine2
{
    public class GE2ReflectionHandler : IReflectionHandler
    {
        public Type GetType(string name)
        {
            return TypeUtils.GetType(name);
        }
    }
}
