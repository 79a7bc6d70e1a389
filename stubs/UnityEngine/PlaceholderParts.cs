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
		const byte Ldfld = 0x7B, Stfld = 0x7D, Callvirt = 0x6F, Ldstr = 0x72, Call = 0x28;
		static readonly Dictionary<FieldInfo, int> s_Climbs = new Dictionary<FieldInfo, int>();
		static readonly Dictionary<FieldInfo, bool> s_SetInAwake = new Dictionary<FieldInfo, bool>();

		/// <summary>The method's IL bytes, none where it has no body.</summary>
		internal static byte[] IL(MethodBase method)
		{
			var body = method == null ? null : method.GetMethodBody();
			return body == null ? new byte[0] : body.GetILAsByteArray();
		}

		/// <summary>
		/// The parts a prefab holds under a part made for a script's serialized reference, where the script's code
		/// neither finds them by name nor reads them at fixed slots but counts or walks them and reads their names
		/// ("Script.part=paths|script|child": each path a part holding that script, its first child named child):
		/// Luxor's pyramid, each layer's button part holding its row of tiles (the row named 1 to 4 and the tiles a to
		/// e, as the pick's index reads them), each a button with its level-up mark as its first child; Piratescove's ring,
		/// its twenty chests box1 to box20 (one a slice of the ring the server sends), each a sprite with its value text;
		/// MonsterManiacs' vampires (no path: the part itself), each a sprite with its attack sprite as its first child;
		/// the adventure's progress dialog, its first stage card's Nodes (a part by its path, no script: it holds nothing,
		/// as the prefab leaves it for the code to fill): AdventureQuestUIConfig.BuildNodes walks the card for it and puts
		/// each node there with its CustomUIObjectController, which the dialog then finds by name (Nodes/Node_n) and counts.
		/// The part holds those alone: nothing more is made on it on demand (the ring's code counts its children, and a
		/// sprite asked of the ring itself would add its collection's blank among them).
		/// </summary>
		static readonly string[] s_Held =
		{
			"LuxorPickBonusSubView.LayersButton0=1/a 1/b 1/c 1/d 1/e|ScalingButton|LevelUp",
			"LuxorPickBonusSubView.LayersButton1=2/a 2/b 2/c 2/d|ScalingButton|LevelUp",
			"LuxorPickBonusSubView.LayersButton2=3/a 3/b 3/c|ScalingButton|LevelUp",
			"LuxorPickBonusSubView.LayersButton3=4/a 4/b|ScalingButton|LevelUp",
			"MonsterManiacsPickBonusSubView.Vampires0=|tk2dSprite|Attack",
			"MonsterManiacsPickBonusSubView.Vampires1=|tk2dSprite|Attack",
			"MonsterManiacsPickBonusSubView.Vampires2=|tk2dSprite|Attack",
			"PiratescoveRingBonusSubView.Ring=" + string.Join(" ", Enumerable.Range(1, 20).Select(i => "box" + i)) + "|tk2dSprite|Value",
			"ReelAmigosMPF.ReelAmigosPicker=Pick1 Pick2 Pick3|ScalingButton|HighlightBox",
			"AdventureQuestProgressDialog.Body/Cards/anchor/ui/Stage_0/Nodes=||",
		};
		internal static void Hold(Component script)
		{
			foreach (var entry in s_Held.Select(e => e.Split('.', '=', '|')).Where(e => e[0] == script.GetType().Name))
			{
				foreach (var path in entry[3] == "" ? new string[0] : entry[2].Split(' '))
					script.transform.Find(string.Join("/", new[] { entry[1], path, entry[4] }.Where(p => p != ""))).parent.gameObject.GetComponent(entry[3]);
				script.transform.Find(entry[1]).gameObject.m_Placeholder = false;
			}
		}

		/// <summary>The same for a part a prefab's code finds by its name, not through a script's field ("Prefab.part=...", held
		/// once the part is made under the prefab's root): Reelamigos' picker, its balloons Pick1 to Pick3 (the fewest BONUS
		/// symbols that trigger the pick), each a button with its highlight as its first child.</summary>
		internal static void Hold(GameObject part)
		{
			var root = part.transform.parent;
			foreach (var entry in s_Held.Select(e => e.Split('.', '=', '|')).Where(e => e[0] == root.name.Replace("(Clone)", "").Trim() && e[1] == part.name))
				foreach (var path in entry[2].Split(' '))
					part.transform.Find(path + "/" + entry[4]).parent.gameObject.GetComponent(entry[3]);
		}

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
			foreach (var method in types.SelectMany(t => t.GetMethods(All)))
			{
				byte[] il = IL(method);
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
			var method = Caller();
			if (method == null || !ReadsOff(method, name)) return null;
			var holder = Holder(method);
			return holder == null ? null : holder.transform.Find(name).gameObject;
		}

		/// <summary>The game's method that called into the engine.</summary>
		internal static MethodBase Caller()
		{
			return new System.Diagnostics.StackTrace().GetFrames().Select(f => f.GetMethod())
				.FirstOrDefault(m => m != null && m.DeclaringType != null && m.DeclaringType.Assembly != typeof(GameObject).Assembly);
		}

		/// <summary>The newest active placeholder holding the script whose code the method is (or null).</summary>
		internal static GameObject Holder(MethodBase method)
		{
			if (method == null) return null;
			var script = method.DeclaringType;
			while (script.IsNested && !typeof(Component).IsAssignableFrom(script)) script = script.DeclaringType;
			return EngineLoop.s_Scene.LastOrDefault(go => go.m_Placeholder && go.activeInHierarchy && go.m_Components.Any(script.IsInstanceOfType));
		}

		/// <summary>Whether the method's IL reads a member off GameObject.Find(name): ldstr name, call Find, callvirt.</summary>
		static bool ReadsOff(MethodBase method, string name)
		{
			byte[] il = IL(method);
			var find = typeof(GameObject).GetMethod("Find");
			for (int at = 0; at + 15 <= il.Length; at++)
			{
				if (il[at] != Ldstr || il[at + 5] != Call || il[at + 10] != Callvirt || !find.Equals(Member(method, il, at + 6))) continue;
				try { if (method.Module.ResolveString(System.BitConverter.ToInt32(il, at + 1)) == name) return true; }
				catch (System.ArgumentException) { }
			}
			return false;
		}

		/// <summary>True where the field's class finds the part itself in its own Awake (a store to the field there: a
		/// dialog's okButton, looked up as Body/NP-okButton, with its okButtonComp, when the prefab left it empty): the
		/// prefab left it empty.</summary>
		internal static bool SetInAwake(FieldInfo field)
		{
			bool set;
			if (s_SetInAwake.TryGetValue(field, out set)) return set;
			var awake = field.DeclaringType.GetMethod("Awake", All);
			byte[] il = IL(awake);
			for (int at = 0; at + 5 <= il.Length && !set; at++)
				set = il[at] == Stfld && Member(awake, il, at + 1) as FieldInfo == field;
			return s_SetInAwake[field] = set;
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
