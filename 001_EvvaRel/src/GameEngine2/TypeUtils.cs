using System;

namespace GameEngine2
{
	/// <summary>
	/// Finds a type by its full name in any assembly loaded in the program (Type.GetType alone
	/// sees only the calling assembly and mscorlib).
	/// </summary>
	public static class TypeUtils
	{
		public static Type GetType(string name)
		{
			Type type = Type.GetType(name);
			if (type != null)
			{
				return type;
			}
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = assembly.GetType(name);
				if (type != null)
				{
					return type;
				}
			}
			return null;
		}
	}
}
