// Stand-in for the Rewired input package (Rewired.InputManager, the component of the RewiredInput
// prefab, and Rewired.Data.UserData, the actions, players and default maps it holds): no device.
// When it wakes it sets ReInput up from its user data; each frame ends at its LateUpdate.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public class InputManager : MonoBehaviour
	{
		/// <summary>The actions, players and default maps: the game's defaults, with the default maps
		/// that the view adds (the pads').</summary>
		public Data.UserData userData;

		static InputManager active;

		/// <summary>Like Rewired's default settings, the manager survives scene loads; a second one stays idle.</summary>
		void Awake()
		{
			if (active != null && active != this)
				return;
			active = this;
			DontDestroyOnLoad(gameObject);
			Data.UserData data = Data.UserData.CreateDefault();
			if (userData != null)
				data.defaultBindings.AddRange(userData.defaultBindings);
			userData = data;
			ReInput.Initialize(userData);
		}

		void LateUpdate()
		{
			if (active == this)
				ReInput.EndFrame();
		}

		void OnDestroy()
		{
			if (active != this)
				return;
			active = null;
			ReInput.Shutdown();
		}
	}
}

namespace Rewired.Data
{
	/// <summary>
	/// The input configuration: actions, players and default keyboard and mouse bindings.
	/// The defaults are the game's own: the keys of InputSettings.Reset (W/S, A/D, Mouse0, Space,
	/// Mouse1, Q, E, R, F, Tab, M), the arrow keys that InputMapHelper keeps on the movement axes,
	/// and Return / Escape, which ConfigMenu keeps out of rebinding, for Confirm and Cancel/Menu.
	/// The pads' default bindings come from the RewiredInput view (InputManager.userData).
	/// </summary>
	public class UserData
	{
		public const int SystemPlayerId = 9999999;

		public class PlayerInfo
		{
			public int id;
			public string name;
			public bool assignKeyboardOnStart;
		}

		public class Binding
		{
			public ControllerType controllerType;
			public string actionName;
			public Pole pole;
			/// <summary>Keyboard bindings: the key.</summary>
			public KeyCode key;
			/// <summary>Mouse and pad bindings: the element identifier id and its kind.</summary>
			public int elementIdentifierId;
			public ControllerElementType elementType;
		}

		public List<InputAction> actions = new List<InputAction>();
		public List<PlayerInfo> players = new List<PlayerInfo>();
		public List<Binding> defaultBindings = new List<Binding>();

		public InputAction AddAction(string name, InputActionType type)
		{
			InputAction a = new InputAction(actions.Count, name, type);
			actions.Add(a);
			return a;
		}

		public void AddKey(string actionName, KeyCode key, Pole pole = Pole.Positive)
		{
			defaultBindings.Add(new Binding { controllerType = ControllerType.Keyboard, actionName = actionName, key = key, pole = pole });
		}

		public void AddMouseButton(string actionName, int elementIdentifierId)
		{
			defaultBindings.Add(new Binding { controllerType = ControllerType.Mouse, actionName = actionName, elementIdentifierId = elementIdentifierId, elementType = ControllerElementType.Button, pole = Pole.Positive });
		}

		public static UserData CreateDefault()
		{
			UserData d = new UserData();
			d.AddAction("MoveHorizontal", InputActionType.Axis);
			d.AddAction("MoveVertical", InputActionType.Axis);
			d.AddAction("AimHorizontal", InputActionType.Axis);
			d.AddAction("AimVertical", InputActionType.Axis);
			foreach (string button in new[] { "Confirm", "Cancel", "Menu", "Interact", "Skill0", "Skill1", "Skill2",
				"Skill3", "Skill4", "Skill5", "EquipMenu", "Map", "Debug" })
				d.AddAction(button, InputActionType.Button);

			d.players.Add(new PlayerInfo { id = 0, name = "Player0", assignKeyboardOnStart = true });
			d.players.Add(new PlayerInfo { id = 1, name = "Player1" });

			d.AddKey("MoveVertical", KeyCode.W);
			d.AddKey("MoveVertical", KeyCode.S, Pole.Negative);
			d.AddKey("MoveVertical", KeyCode.UpArrow);
			d.AddKey("MoveVertical", KeyCode.DownArrow, Pole.Negative);
			d.AddKey("MoveHorizontal", KeyCode.D);
			d.AddKey("MoveHorizontal", KeyCode.A, Pole.Negative);
			d.AddKey("MoveHorizontal", KeyCode.RightArrow);
			d.AddKey("MoveHorizontal", KeyCode.LeftArrow, Pole.Negative);
			d.AddKey("Skill1", KeyCode.Space);
			d.AddKey("Skill3", KeyCode.Q);
			d.AddKey("Skill4", KeyCode.E);
			d.AddKey("Skill5", KeyCode.R);
			d.AddKey("Interact", KeyCode.F);
			d.AddKey("EquipMenu", KeyCode.Tab);
			d.AddKey("Map", KeyCode.M);
			d.AddKey("Confirm", KeyCode.Return);
			d.AddKey("Cancel", KeyCode.Escape);
			d.AddKey("Menu", KeyCode.Escape);
			d.AddMouseButton("Skill0", 3);
			d.AddMouseButton("Skill2", 4);
			return d;
		}

		/// <summary>Adds the default bindings of the map's controller type to the map.</summary>
		internal void FillDefaultMap(ControllerMap map)
		{
			foreach (Binding b in defaultBindings)
			{
				if (b.controllerType != map.controllerType)
					continue;
				InputAction action = null;
				foreach (InputAction a in actions)
					if (a.name == b.actionName)
						action = a;
				if (action == null)
					continue;
				if (b.controllerType == ControllerType.Keyboard)
					map.CreateElementMap(action.id, b.pole, b.key, ModifierKeyFlags.None);
				else
					map.CreateElementMap(action.id, b.pole, b.elementIdentifierId, b.elementType, AxisRange.Full, false);
			}
		}
	}
}
