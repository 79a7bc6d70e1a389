/*
 * Contract accepting an Action callback through registerListener.
 */
using System;

namespace Uniject
{
    public interface ILevelLoadListener
    {
        void registerListener(Action action);
    }
}
