/*
 * Contract that resolves a Type from a name string.
 */
using System;

public interface IReflectionHandler
{
	Type GetType(string name);
}
