// Stands in for the Unity engine's GameObject: name, tag, layer, active state, its components (added, got
// and removed by type) and the scene lookups. A placeholder (a prefab or asset whose art is not in the
// repo) makes a component asked of it on demand.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_Active = true, m_Placeholder, m_IsAsset, m_DontDestroyOnLoad;
		// A child made on demand inside a placeholder: named by the path the code asked, not as a prefab.
		internal bool m_Part;
		// A blank made for a field of a script made on demand: the depth it stands at, where what is asked of it on
		// demand later starts (a sprite's collection blank, whose own sprite would make another, without end).
		internal int m_Depth;
		// A placeholder copy that was active in the scene when instantiated: its prefab's scripts had their Awake then.
		internal bool m_Woke;
		internal string m_Tag = "Untagged";
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (var type in components) AddComponent(type);
		}
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (inScene) EngineLoop.s_Scene.Add(this);
		}

		// A blank GameObject standing for a prefab or asset that is not in the repo.
		internal static GameObject Placeholder(string name)
		{
			var go = new GameObject(name, false);
			go.m_Placeholder = go.m_IsAsset = true;
			return go;
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		public bool CompareTag(string tag) { return m_Tag == tag; }
		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy { get { return m_Active && (m_Transform.m_Parent == null || m_Transform.m_Parent.gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		internal bool InScene { get { return !m_IsAsset && !m_Destroyed; } }

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			var subtree = GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToArray();
			var before = subtree.Select(g => g.activeInHierarchy).ToArray();
			m_Active = value;
			EngineLoop.ActiveChanged(subtree, before);
		}
		public void SetActiveRecursively(bool state)
		{
			foreach (var t in GetComponentsInChildren<Transform>(true)) t.gameObject.SetActive(state);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return AddComponent(componentType, -1); }
		// depth >= 0: made on demand in a placeholder, with what the prefab would have serialized into it.
		Component AddComponent(Type componentType, int depth)
		{
			// As the engine makes a script: it is on its GameObject when its constructor runs, and a throw
			// from the constructor is logged while the component stays.
			var c = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(componentType);
			c.m_GameObject = this;
			var constructor = componentType.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			try { if (constructor != null) constructor.Invoke(c, null); }
			catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
			m_Components.Add(c);
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && !t.IsAbstract && typeof(Component).IsAssignableFrom(t) && GetComponent(t, false) == null) AddComponent(t);
			c.m_OnDemand = depth >= 0;
			if (depth >= 0) PrefabValues(c);
			if (depth >= 0) FillSerialized(c, this, depth);
			if (depth >= 0) PlaceholderParts.Hold(c);
			// A script made on demand in a copy that woke at its instantiation wakes now even where it has been
			// put under an inactive parent since (Awake; OnEnable only while active).
			if (InScene && (activeInHierarchy || depth >= 0 && m_Woke)) EngineLoop.Wake(c);
			return c;
		}

		// What a missing prefab would have serialized into a component made on demand: a blank child (named
		// as the field) for each GameObject or component it references (each slot of an array of them the
		// script sized, or of one the script's code reads at fixed slots, named as the field and its index),
		// other arrays and lists empty, "" for strings and an instance of each [Serializable] class, a few
		// levels deep. A list of the prefab's parts (its own scripts), which no script can size, holds
		// PartsInList blank ones, as a store's pre-arranged wedges. A reference to a script of the kind of the
		// one filled, or of the placeholder's own script at its root (a dialog's restartDialog, a strip map's
		// parentViewController), is another prefab's or set at run time, not a new part: left empty.
		const int PartsInList = 3;
		internal static void FillSerialized(object target, GameObject holder, int depth)
		{
			for (var type = target.GetType(); type != null && type.Assembly != typeof(Object).Assembly; type = type.BaseType)
				foreach (var f in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					if (s_SetAtRunTime.Contains(type.Name + "." + f.Name) || typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) && (f.FieldType.IsInstanceOfType(target) || HeldAtRoot(holder, f.FieldType))) continue;
					var slots = f.GetValue(target) as Array;
					if (IsSerialized(f) && slots != null && holder != null && slots.Rank == 1 && (f.FieldType.GetElementType() == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType.GetElementType())))
						for (int i = 0; i < slots.Length; i++)
							if (slots.GetValue(i) == null) slots.SetValue(SerializedBlank(f.FieldType.GetElementType(), f.Name + i, holder, depth), i);
					// A list the script's constructor made empty is the prefab's serialized list all the same.
					if (!IsSerialized(f) || PlaceholderParts.SetInAwake(f) || f.GetValue(target) != null && !(f.FieldType.IsGenericType && f.GetValue(target) is System.Collections.IList { Count: 0 })) continue;
					var value = SerializedBlank(GameScript(f.FieldType, target.GetType()), PlaceholderParts.Path(f), holder, depth);
					if (value is Array && holder != null && (f.FieldType.GetElementType() == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType.GetElementType())))
					{
						value = Array.CreateInstance(f.FieldType.GetElementType(), FixedSlots(f, target.GetType()));
						for (int i = 0; i < ((Array)value).Length; i++) ((Array)value).SetValue(SerializedBlank(f.FieldType.GetElementType(), f.Name + i, holder, depth), i);
					}
					if (value != null) f.SetValue(target, value);
				}
		}

		// References to another prefab's script that a prefab leaves empty and the game hands over at run time ("Script.field"):
		// the progressive container's popsicle and spin button are the game view's, given by setGameAssets (a blank popsicle
		// that the container popped open had no parentView; a blank spin button had no effect made for it); a button's
		// targetObject, the object its message goes to, is the prefab's or the code's to set (a blank one took no message, and
		// the dialogs that wire a button with no target, the gamble's choices and Collect, left it with no handler).
		static readonly string[] s_SetAtRunTime =
		{
			"SlotsProgressiveContainerController.popsicle",
			"SlotsProgressiveContainerController.spinButton",
			"BaseButton.targetObject",
		};

		// The few values a prefab sets over its script's defaults that the code cannot run without ("Script.field=value", or
		// "part/Script.field=value" for the script on the part so named; for an array of parts, its slots, each a blank
		// part as FillSerialized makes them): ValraVex's wheel has twelve wedges (its core's wedges array and its sub-view
		// read twelve; WheelBonusCore's default is ten); the free-spin choice buttons Body/1 to Body/3 hand on the choices 0
		// to 2; a wheel's tally window has a slot for each wedge a round flies to it (up to Melribex's four wheels);
		// MonsterManiacs' pick has the three vampires its coffins name.
		static readonly string[] s_PrefabValues =
		{
			"ValraVexWheelBonusCore.wheelSections=12",
			"1/FSChoiceInfo.position=0",
			"2/FSChoiceInfo.position=1",
			"3/FSChoiceInfo.position=2",
			"WheelCalculationWindowScript.Wedges=4",
			"MonsterManiacsPickBonusSubView.Vampires=3",
			// The gamble's dialogs leave game time running while up: their rounds and cards wait on it (WaitForSeconds, tweens).
			"RedBlackSuit_Dialog.shouldPauseGame=False",
			"RedBlackSuit_FTUEDialog.shouldPauseGame=False",
			// Reelamigos' balloons send themselves with their message (PickSelected reads the source as the balloon).
			"Pick1/ScalingButton.SendSourceObject=True",
			"Pick2/ScalingButton.SendSourceObject=True",
			"Pick3/ScalingButton.SendSourceObject=True",
		};
		static void PrefabValues(Component c)
		{
			foreach (var entry in s_PrefabValues.Select(e => e.Split('.', '=')).Where(e => e[0] == c.GetType().Name || e[0] == c.name + "/" + c.GetType().Name))
			{
				var field = c.GetType().GetField(entry[1], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
				field.SetValue(c, field.FieldType.IsArray ? Array.CreateInstance(field.FieldType.GetElementType(), int.Parse(entry[2]))
					: Convert.ChangeType(entry[2], field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
			}
		}

		// An abstract script a game's script references (a wheel bonus's wheelCore) is, in that game's prefab, the
		// game's own subclass: the one named after the game (the last part of the referencing script's namespace).
		static Type GameScript(Type type, Type referrer)
		{
			if (!type.IsAbstract || !typeof(Component).IsAssignableFrom(type) || referrer.Namespace == null) return type;
			string game = referrer.Namespace.Substring(referrer.Namespace.LastIndexOf('.') + 1);
			ScriptNamed(type, "");
			var scripts = s_Scripts.SelectMany(g => g).Where(t => type.IsAssignableFrom(t) && !t.IsAbstract && t.Name.StartsWith(game, StringComparison.OrdinalIgnoreCase)).Take(2).ToArray();
			return scripts.Length == 1 ? scripts[0] : type;
		}

		// How many slots of an array field the script's code (its class's and its bases' up to the field's) reads at a
		// fixed index (chipStacks[0], chipStacks[1]: two), by the IL of its methods and of those nested in it
		// (iterators, lambdas): a field load, a constant, an element load. One read at the index its caller passes (a card's result faces, resultCardPrefabs[resultType])
		// has SlotsByArgument, as a set of faces the caller picks among.
		const int SlotsByArgument = 8;
		static readonly Dictionary<Tuple<System.Reflection.FieldInfo, Type>, int> s_FixedSlots = new Dictionary<Tuple<System.Reflection.FieldInfo, Type>, int>();
		static readonly Dictionary<short, System.Reflection.Emit.OpCode> s_OpCodes = typeof(System.Reflection.Emit.OpCodes).GetFields()
			.Select(o => (System.Reflection.Emit.OpCode)o.GetValue(null)).ToDictionary(o => o.Value);
		static int FixedSlots(System.Reflection.FieldInfo field, Type script)
		{
			int slots;
			if (s_FixedSlots.TryGetValue(Tuple.Create(field, script), out slots)) return slots;
			var classes = new List<Type>();
			for (var t = script; t != null && field.DeclaringType.IsAssignableFrom(t); t = t.BaseType) classes.Add(t);
			foreach (var method in classes.SelectMany(WithNested).SelectMany(t => t.GetMethods(DeclaredAll).Cast<System.Reflection.MethodBase>().Concat(t.GetConstructors(DeclaredAll))))
			{
				var il = PlaceholderParts.IL(method);
				int loaded = -1, index = -1;
				for (int at = 0; at < il.Length; )
				{
					System.Reflection.Emit.OpCode op;
					if (!s_OpCodes.TryGetValue(il[at] == 0xFE ? (short)(0xFE00 | il[at + 1]) : (short)il[at], out op)) break;
					at += op.Size;
					var operand = op.OperandType == System.Reflection.Emit.OperandType.InlineNone ? 0 : op.OperandType == System.Reflection.Emit.OperandType.ShortInlineBrTarget || op.OperandType == System.Reflection.Emit.OperandType.ShortInlineI || op.OperandType == System.Reflection.Emit.OperandType.ShortInlineVar ? 1
						: op.OperandType == System.Reflection.Emit.OperandType.InlineVar ? 2 : op.OperandType == System.Reflection.Emit.OperandType.InlineI8 || op.OperandType == System.Reflection.Emit.OperandType.InlineR ? 8
						: op.OperandType == System.Reflection.Emit.OperandType.InlineSwitch ? 4 + 4 * BitConverter.ToInt32(il, at) : 4;
					if (op.Name.StartsWith("ldelem") && loaded == 2) slots = Math.Max(slots, index + 1);
					if (op.Name.StartsWith("ldelem") && loaded == 3) slots = Math.Max(slots, SlotsByArgument);
					int constant = op.Name.StartsWith("ldc.i4.") && op.Name.Length == 8 && char.IsDigit(op.Name[7]) ? op.Name[7] - '0' : op == System.Reflection.Emit.OpCodes.Ldc_I4_S ? (sbyte)il[at] : op == System.Reflection.Emit.OpCodes.Ldc_I4 ? BitConverter.ToInt32(il, at) : -1;
					bool argument = !method.IsStatic && (op == System.Reflection.Emit.OpCodes.Ldarg_1 || op == System.Reflection.Emit.OpCodes.Ldarg_2 || op == System.Reflection.Emit.OpCodes.Ldarg_3 || op == System.Reflection.Emit.OpCodes.Ldarg_S);
					loaded = op == System.Reflection.Emit.OpCodes.Ldfld && PlaceholderParts.Member(method, il, at) as System.Reflection.FieldInfo == field ? 1 : loaded == 1 && constant >= 0 ? 2 : loaded == 1 && argument ? 3 : 0;
					if (loaded == 2) index = constant;
					at += operand;
				}
			}
			return s_FixedSlots[Tuple.Create(field, script)] = slots;
		}

		static bool HeldAtRoot(GameObject holder, Type script)
		{
			var root = holder == null ? null : holder.transform;
			while (root != null && root.m_Parent != null && root.m_Parent.gameObject.m_Placeholder) root = root.m_Parent;
			return root != null && root != holder.transform && root.gameObject.m_Components.Any(script.IsInstanceOfType);
		}

		static object SerializedBlank(Type type, string name, GameObject holder, int depth)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return type.GetArrayRank() == 1 ? Array.CreateInstance(type.GetElementType(), 0) : null;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (System.Collections.IList)Activator.CreateInstance(type);
				var part = type.GetGenericArguments()[0];
				if (holder != null && depth < 3 && typeof(MonoBehaviour).IsAssignableFrom(part) && part.Assembly != typeof(Object).Assembly)
					for (int i = 0; i < PartsInList; i++) list.Add(SerializedBlank(part, name + i, holder, depth));
				return list;
			}
			if (depth >= 3 || holder == null && typeof(Object).IsAssignableFrom(type)) return null;
			if (type == typeof(GameObject)) return Blank(holder, name, depth);
			if (type == typeof(Transform)) return Blank(holder, name, depth).transform;
			if (typeof(Component).IsAssignableFrom(type)) return Blank(holder, name, depth).GetComponent(type, depth + 1);
			if (type.IsClass && !type.IsAbstract && !type.IsGenericType && type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type)
				&& !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
			{
				var value = Activator.CreateInstance(type);
				FillSerialized(value, holder, depth + 1);
				return value;
			}
			return null;
		}

		// The holder's child named as the field; one made here stands a level deeper than the script filled.
		static GameObject Blank(GameObject holder, string name, int depth)
		{
			bool made = Existing(holder.transform, name) == null;
			var go = holder.transform.Find(name).gameObject;
			if (made) go.m_Depth = depth + 1;
			return go;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return GetComponent(type, true); }
		// By class name: the component of that class or of a class derived from it (on demand in a placeholder).
		public Component GetComponent(string type)
		{
			foreach (var c in m_Components)
				for (var t = c.GetType(); t != null; t = t.BaseType)
					if (t.Name == type && !c.m_Destroyed) return c;
			if (!m_Placeholder) return null;
			var named = ScriptNamed(typeof(Component), type);
			return named == null ? null : GetComponent(named, true);
		}
		internal Component GetComponent(Type type, bool onDemand) { return GetComponent(type, onDemand ? m_Depth : -1); }
		Component GetComponent(Type type, int depth)
		{
			foreach (var c in m_Components) if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			if (depth < 0 || !m_Placeholder || m_Destroyed || !typeof(Component).IsAssignableFrom(type) || typeof(Transform).IsAssignableFrom(type) || type.ContainsGenericParameters)
				return null;
			// The prefab's own script answers for its base types: the subclass named as the prefab (or listed for
			// it), if there is one; for an abstract type, else its only script. A prefab holds one script of a
			// kind: none of the asked type beside its own script, or one it holds, of the same project base (a
			// StripCard prefab holds no HomeCardV2); a part's name is no script's (a ToggleButton child may hold a
			// ScalingToggleButton).
			string prefab = PrefabScriptName();
			var script = ScriptNamed(type, prefab) ?? GameScript(type) ?? (type.IsAbstract ? OnlyScript(type) : type);
			var own = m_Part ? null : ScriptNamed(typeof(Component), prefab);
			// One made on demand for a base of the asked class (a tk2dBaseSprite) stood for the prefab's script of that
			// kind, which this ask names: the asked one takes its place, with its values.
			var guess = m_Components.FirstOrDefault(c => c.m_OnDemand && !c.m_Destroyed && c.GetType() != script && c.GetType().IsAssignableFrom(script));
			if (guess != null && script == type)
			{
				var made = AddComponent(script, depth);
				for (var t = guess.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (var field in t.GetFields(DeclaredAll).Where(f => !f.IsStatic)) field.SetValue(made, field.GetValue(guess));
				m_Components.Remove(guess);
				guess.m_Destroyed = true;
				return made;
			}
			if (m_Components.Select(c => c.GetType()).Concat(new[] { own }).Any(t => t != null && !type.IsAssignableFrom(t) && SameKind(t, type)))
				return null;
			return script == null ? null : AddComponent(script, depth);
		}

		// The name of the prefab's own script: the prefab's (less "(Clone)"), or the one listed for it.
		string PrefabScriptName()
		{
			string prefab = name.Replace("(Clone)", "").Trim(), named;
			return s_PrefabScripts.TryGetValue(prefab, out named) ? named : prefab;
		}

		// The prefabs whose script is not named as the prefab ("prefab|other prefab:script"), as the game loads them: menu
		// sub-views and dialogs (and the lobby's card that the level-up and load-game dialogs nest as GameCard, whose
		// ProgressCard LoadGameDialog asks), then each game's slots sub-view (prefabs/subviews/<Game> or <Game>Slots) and bonus rounds.
		static readonly Dictionary<string, string> s_PrefabScripts = string.Join(" ",
			"DailyBonusView:DailyBonusSubView JourneyView:SlotsJourneyView Strip:StripSubView SubView:GenericView GenericAlert:Alert",
			"LevelUpDialog:SlotsLevelUpDialog LevelUpEducationDialog:SlotsLevelUpEducationDialog LoadGameDialog:SlotsLoadGameDialog GameCard:SlotsGameCard",
			"StoreDialog:PromoStoreDialog StoreDialog2A|StoreDialog2B:StoreDialog2 RateDialog:AppRatingDialog ReelchefFSDialog:ReelChefFSDialog",
			"ContinueScreen:ContinuePopUp",
			"StripChallengeDialogContainer:StripChallengeDialogController MultiLevelProgressiveHelpDialog:SlotsMultiLevelProgressiveHelpDialog",
			"BasicMultiSymbolQuestProgressDialog:MultiSymbolV1QuestProgressDialog PuzzleQuestProgresDialog:PuzzleQuestProgressDialog",
			"JourneyCard:SlotsMainJourneyCard GameTransition:SlotsGameTransition StripTransition:SlotsStripTransition BonusTransition:BonusGameTransition",
			"Atw|AtwSlots:AtwSlotsSubView Beanstalk|BeanstalkSlots:BeanstalkSlotsSubView CaddyShaq|CaddyShaqSlots:CaddyShaqSlotsSubView",
			"Chinamystery|ChinamysterySlots:ChinaMysterySlotsSubView CrystalPlanet|CrystalPlanetSlots:CrystalPlanetSlotsSubView",
			"Evmelor|EvmelorSlots:EvmelorSlotsSubView Evmelor2|Evmelor2Slots:EvmelorTwoSlotsSubView Excalibur|ExcaliburSlots:ExcaliburSlotsSubView",
			"ForbiddenSeven|ForbiddenSevenSlots:ForbiddenSevenSlotsSubView Frontier|FrontierSlots:FrontierSlotsSubView Generic|GenericSlots:GenericSlotsSubView",
			"Glee|GleeSlots:GleeSlotsSubView LionFestival|LionFestivalSlots:LionFestivalSlotsSubView Lotusland|LotuslandSlots:LotusLandSlotsSubView",
			"LuckyBirds2|LuckyBirds2Slots:LuckyBirds2SlotsSubView Maskedballnights|MaskedballnightsSlots:MaskedBallNightsSlotsSubView",
			"Melribex|MelribexSlots:MelribexSlotsSubView Mirage|MirageSlots:MirageSlotsSubView MirageWildlife|MirageWildlifeSlots:MirageWildlifeSlotsSubView",
			"MonsterManiacs|MonsterManiacsSlots|MonstermaniacsSlots:MonsterManiacsSlotsSubView Panda|PandaSlots:PandaSlotsSubView",
			"Reelamigos|ReelamigosSlots:ReelAmigosSlotsSubView Reelchef|ReelchefSlots:ReelChefSlotsSubView Valralin|ValralinSlots:ValralinSlotsSubView",
			"SheerluckHound|SheerluckHoundSlots:SheerluckHoundSlotsSubview Valravex|ValravexSlots:ValraVexSlotsSubView Velnonex|VelnonexSlots:VelnonexSlotsSubView",
			"AtwHogBonus:AtwHogBonusSubView CaddyShaqGolfBonus:CaddyShaqGolfBonusSubView ChinamysteryBalanceOfFortunes:ChinaMysteryBalanceSubView",
			"CrystalPlanetDigBonus:CPDigBonusSubView Evmelor2DiceBonus:EvmelorTwoDiceBonusSubView ExcaliburPickBonus:ExcaliburPickBonusSubView",
			"ExcaliburWheelBonus:ExcaliburWheelBonusSubView FrontierHiLoBonus:FrontierHiloBonusSubView FrontierPickBonus:FrontierMatchTwoBonusSubView",
			"GleeSwipeBonus:GleeSwipeBonusSubView LionFestivalBalanceOfFortunes:LionFestivalBalanceSubView LuxorPickBonus:LuxorPickBonusSubView",
			"LuxorWheelBonus:LuxorWheelBonusSubView MelribexPickBonus:MelribexPickBonusSubView MelribexWheelBonus:MelribexWheelBonusSubView",
			"MiragePickBonus:MiragePickBonusSubView MirageWheelBonus:MirageWheelBonusSubView PandaMissileBonus:PandaMissileBonusSubView",
			"MonsterManiacsPickBonus|MonstermaniacsPickBonus:MonsterManiacsPickBonusSubView",
			"MonsterManiacsWheelBonus|MonstermaniacsWheelBonus:MonsterManiacsWheelBonusSubView PiratescovePickBonus:PiratescovePickBonusSubView",
			"PiratescoveRingBonus:PiratescoveRingBonusSubView ReelchefPickBonus:PickBonusSubView ReelchefWheelBonus:ReelChefWheelBonusSubView",
			"ValralinSongBonus:MGMDDBonusSubView ValravexWheelBonus:ValraVexBonusSubView")
			.Split(' ').Select(e => e.Split(':')).SelectMany(e => e[0].Split('|').Select(prefab => new[] { prefab, e[1] })).ToDictionary(e => e[0], e => e[1]);

		// True where the asked script and the held one derive from one project class (both cards, both dialogs).
		static bool SameKind(Type held, Type asked)
		{
			for (var b = asked.BaseType; b != null && b.Assembly != typeof(GameObject).Assembly; b = b.BaseType)
				if (b.IsAssignableFrom(held)) return true;
			return false;
		}

		static ILookup<string, Type> s_Scripts;
		static int s_ScriptAssemblies;
		static Type ScriptNamed(Type baseType, string name)
		{
			var assemblies = AppDomain.CurrentDomain.GetAssemblies();
			if (s_Scripts == null || s_ScriptAssemblies != assemblies.Length)
			{
				s_ScriptAssemblies = assemblies.Length;
				s_Scripts = assemblies.Where(a => !a.IsDynamic).SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
					.Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract).ToLookup(t => t.Name);
			}
			return s_Scripts[name].FirstOrDefault(t => baseType.IsAssignableFrom(t));
		}
		// A prefab a game's own script references (a field of it, made as its child) holds that game's script of the
		// asked kind, where the game (its namespace, EvvaRel.Games.<Game>) has one only (a game's pick card); else the
		// one script of the kind that the referencing script's code works with (a local of its methods: Melribex's
		// flip card beside its unused plunging one, Mirage's card outside the game's namespace).
		Type GameScript(Type baseType)
		{
			var parent = transform.parent;
			var game = parent == null ? null : parent.gameObject.m_Components.Select(c => c.GetType()).FirstOrDefault(t => t.Namespace != null && t.Namespace.StartsWith("EvvaRel.Games."));
			if (game == null) return null;
			ScriptNamed(baseType, "");
			var kind = s_Scripts.SelectMany(g => g).Where(t => t != baseType && baseType.IsAssignableFrom(t)).ToArray();
			var scripts = kind.Where(t => t.Namespace == game.Namespace).Take(2).ToArray();
			if (scripts.Length != 1) scripts = kind.Where(LocalTypes(game).Contains).Take(2).ToArray();
			return scripts.Length == 1 ? scripts[0] : null;
		}
		static HashSet<Type> LocalTypes(Type script)
		{
			// An iterator's locals are fields of its nested class.
			var types = WithNested(script);
			return new HashSet<Type>(types.SelectMany(t => t.GetMethods(DeclaredAll)).Where(m => m.GetMethodBody() != null).SelectMany(m => m.GetMethodBody().LocalVariables).Select(l => l.LocalType)
				.Concat(types.Skip(1).SelectMany(t => t.GetFields(DeclaredAll)).Select(f => f.FieldType)));
		}
		// A class and those nested in it (its iterators and lambdas).
		const System.Reflection.BindingFlags DeclaredAll = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly;
		static List<Type> WithNested(Type type)
		{
			var types = new List<Type> { type };
			for (int t = 0; t < types.Count; t++) types.AddRange(types[t].GetNestedTypes(DeclaredAll));
			return types;
		}
		static Type OnlyScript(Type baseType)
		{
			ScriptNamed(baseType, "");
			var scripts = s_Scripts.SelectMany(g => g).Where(t => baseType.IsAssignableFrom(t)).Take(2).ToArray();
			return scripts.Length == 1 ? scripts[0] : null;
		}
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return m_Components.Where(c => type.IsInstanceOfType(c) && !c.m_Destroyed).ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			var found = FindInChildren(type, includeInactive).FirstOrDefault();
			if (found != null || !m_Placeholder) return found;
			// A prefab with a script of its own holds the other scripts its children are asked for on a child (named
			// as the script), as a banner holds its sub-views.
			var own = ScriptNamed(typeof(Component), PrefabScriptName());
			if (own != null && typeof(MonoBehaviour).IsAssignableFrom(type) && !type.IsAssignableFrom(own))
				return m_Transform.Find(type.Name).gameObject.GetComponent(type, true);
			var part = s_PartHolds.Select(e => e.Split('=')).FirstOrDefault(e => e[0] == name.Replace("(Clone)", "").Trim());
			if (part != null) return m_Transform.Find(part[1]).gameObject.GetComponent(type, true);
			return GetComponent(type, true);
		}

		// Prefabs that hold the script their children are asked for on a part, not at their root ("prefab=part"): the
		// BackButton's ScalingButton is its Button part, the one MainView wires to BackButtonTransition.
		static readonly string[] s_PartHolds =
		{
			"BackButton=Button",
		};
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return FindInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return FindInChildren(type, includeInactive).ToArray(); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

		IEnumerable<Component> FindInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			foreach (var c in GetComponents(type)) yield return c;
			foreach (var child in m_Transform.m_Children.ToArray())
				foreach (var c in child.gameObject.FindInChildren(type, includeInactive)) yield return c;
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (var t = m_Transform; t != null; t = t.m_Parent)
			{
				var c = t.gameObject.GetComponent(type, false);
				if (c != null) return c;
			}
			return m_Placeholder ? GetComponent(type, true) : null;
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			for (var t = m_Transform; t != null; t = t.m_Parent)
				if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.GetComponents<T>());
			return found.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var c in m_Components.OfType<MonoBehaviour>().ToArray()) received |= EngineLoop.Send(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (var t = m_Transform; t != null; t = t.m_Parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			foreach (var t in GetComponentsInChildren<Transform>()) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>().mesh = new Mesh();
			go.AddComponent<MeshRenderer>();
			go.AddComponent<BoxCollider>();
			return go;
		}

		// Finds an active GameObject by name, or by path ("/Root/Child" from a root, "A/B" from any A); a name that the
		// caller relies on and the scene lacks is a part of the placeholder holding the calling script (PlaceholderParts.ReliedOn).
		// By path: where the path is there; else made on demand in the newest placeholder that starts it (the one
		// whose script looks, not another placeholder's part of the same name), or, where none starts it, in the
		// placeholder holding the calling script (a dialog's Awake finding its own Body/StripCard before Body is made).
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			var rooted = name.StartsWith("/");
			var parts = name.Trim('/').Split(new[] { '/' }, 2);
			var starts = EngineLoop.s_Scene.Where(go => go.name == parts[0] && go.activeInHierarchy && (!rooted || go.transform.parent == null)).ToList();
			if (parts.Length == 1) return starts.FirstOrDefault() ?? (rooted ? null : PlaceholderParts.ReliedOn(name));
			var found = starts.Select(go => Existing(go.transform, parts[1])).FirstOrDefault(t => t != null && t.gameObject.activeInHierarchy);
			var newest = starts.LastOrDefault(go => go.m_Placeholder);
			if (found == null && newest != null) found = newest.transform.Find(parts[1]);
			else if (found == null && !rooted && (newest = PlaceholderParts.Holder(PlaceholderParts.Caller())) != null) found = newest.transform.Find(name);
			return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
		}
		static Transform Existing(Transform t, string path)
		{
			foreach (var part in path.Split('/'))
				if (t != null) t = t.m_Children.Find(c => c.name == part && !c.m_Destroyed);
			return t;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return EngineLoop.s_Scene.Where(go => go.m_Tag == tag && go.activeInHierarchy).ToArray();
		}
	}
}
