// Stands in for the Unity engine's prefabs, beside GameObject.cs: where, inside a placeholder (a prefab whose art
// is not in the repo), the part made for a script's serialized reference sits.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class PlaceholderParts
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const byte Ldfld = 0x7B, Callvirt = 0x6F, Ldstr = 0x72, Call = 0x28;
		static readonly Dictionary<FieldInfo, int> s_Climbs = new Dictionary<FieldInfo, int>();

		/// <summary>
		/// The path of the part for a field that references a GameObject or component. Where the script's own code
		/// climbs from the part to its parent's parent (a win celebration's JackpotLetters.transform.parent.parent,
		/// switched on while the letters change), the prefab held the part that deep: blank parents, named as the
		/// field and their depth, stand between it and the placeholder's root, so the climb stays inside the prefab.
		/// Else the part sits at the root, named as the field.
		/// </summary>
		internal static string Path(FieldInfo field)
		{
			string path = field.Name;
			if (field.FieldType != typeof(GameObject) && !typeof(Component).IsAssignableFrom(field.FieldType)) return path;
			for (int depth = 1; depth <= Climbs(field); depth++) path = field.Name + "Parent" + depth + "/" + path;
			return path;
		}

		/// <summary>How many parents up its class's code (and the iterators and lambdas nested in it) goes from the
		/// field's transform: a field load, get_transform, then get_parent calls, in the methods' IL.</summary>
		static int Climbs(FieldInfo field)
		{
			int climbs;
			if (s_Climbs.TryGetValue(field, out climbs)) return climbs;
			var types = new List<System.Type> { field.DeclaringType };
			for (int t = 0; t < types.Count; t++) types.AddRange(types[t].GetNestedTypes(All));
			foreach (var method in types.SelectMany(t => t.GetMethods(All)).Where(m => m.GetMethodBody() != null))
			{
				byte[] il = method.GetMethodBody().GetILAsByteArray();
				for (int at = 0; at + 10 <= il.Length; at++)
				{
					if (il[at] != Ldfld || Member(method, il, at + 1) as FieldInfo != field || !Calls(method, il, at + 5, "get_transform")) continue;
					int up = 0;
					while (Calls(method, il, at + 10 + 5 * up, "get_parent")) up++;
					climbs = System.Math.Max(climbs, up);
				}
			}
			return s_Climbs[field] = climbs;
		}

		/// <summary>
		/// What a scene-wide GameObject.Find(name) that found nothing answers: where the calling code reads a member straight
		/// off the answer (relies on the object, as Atw's GetParticleSystemForLocation does on "Particles"), the missing art
		/// that holds the calling script would hold it: a blank part of the newest active placeholder holding that script.
		/// Else (a caller that checks for null, or no such placeholder) null, as the scene has it.
		/// </summary>
		internal static GameObject ReliedOn(string name)
		{
			var method = new System.Diagnostics.StackTrace().GetFrames().Select(f => f.GetMethod())
				.FirstOrDefault(m => m != null && m.DeclaringType != null && m.DeclaringType.Assembly != typeof(GameObject).Assembly);
			if (method == null || !ReadsOff(method, name)) return null;
			var script = method.DeclaringType;
			while (script.IsNested && !typeof(Component).IsAssignableFrom(script)) script = script.DeclaringType;
			var holder = EngineLoop.s_Scene.LastOrDefault(go => go.m_Placeholder && go.activeInHierarchy && go.m_Components.Any(script.IsInstanceOfType));
			return holder == null ? null : holder.transform.Find(name).gameObject;
		}

		/// <summary>Whether the method's IL reads a member off GameObject.Find(name): ldstr name, call Find, callvirt.</summary>
		static bool ReadsOff(MethodBase method, string name)
		{
			var body = method.GetMethodBody();
			byte[] il = body == null ? new byte[0] : body.GetILAsByteArray();
			var find = typeof(GameObject).GetMethod("Find");
			for (int at = 0; at + 15 <= il.Length; at++)
			{
				if (il[at] != Ldstr || il[at + 5] != Call || il[at + 10] != Callvirt || !find.Equals(Member(method, il, at + 6))) continue;
				try { if (method.Module.ResolveString(System.BitConverter.ToInt32(il, at + 1)) == name) return true; }
				catch (System.ArgumentException) { }
			}
			return false;
		}

		static bool Calls(MethodInfo method, byte[] il, int at, string name)
		{
			var called = at + 5 <= il.Length && il[at] == Callvirt ? Member(method, il, at + 1) : null;
			return called != null && called.Name == name;
		}

		/// <summary>The member the IL's token at `at` names (in the method's generic context), or null where it names none.</summary>
		internal static MemberInfo Member(MethodBase method, byte[] il, int at)
		{
			try
			{
				return method.Module.ResolveMember(System.BitConverter.ToInt32(il, at), method.DeclaringType.IsGenericType ? method.DeclaringType.GetGenericArguments() : null,
					method.IsGenericMethod ? method.GetGenericArguments() : null);
			}
			catch (System.ArgumentException) { return null; }
		}
	}
}
