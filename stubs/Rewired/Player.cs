// Stand-in for the Rewired input package (Rewired.Player and its controller and map helpers): a
// player reads its actions from the controllers assigned to it, through its maps (or from action
// states set straight on a controller). Input state setters for the start and tests:
//   player.SetButton("Confirm", true) / player.SetAxis("MoveHorizontal", -1f)
// set an action on the player itself, whatever its controllers (see Controllers.cs for device input).
using System.Collections.Generic;

namespace Rewired
{
	public class Player
	{
		readonly Dictionary<string, Controller.State> ownActions = new Dictionary<string, Controller.State>();

		public int id { get; private set; }
		public string name { get; private set; }
		public string descriptiveName { get; private set; }
		public bool isPlaying { get; set; }
		public ControllerHelper controllers { get; private set; }

		internal Player(int id, string name)
		{
			this.id = id;
			this.name = name;
			descriptiveName = name;
			isPlaying = true;
			controllers = new ControllerHelper(this);
		}

		// ---- input state setters (start / tests) ----

		public void SetButton(string actionName, bool pressed)
		{
			Own(actionName).Set(pressed ? 1f : 0f);
		}

		public void SetAxis(string actionName, float value)
		{
			Own(actionName).Set(value < -1f ? -1f : (value > 1f ? 1f : value));
		}

		Controller.State Own(string actionName)
		{
			Controller.State s;
			if (!ownActions.TryGetValue(actionName, out s))
			{
				s = new Controller.State();
				ownActions[actionName] = s;
			}
			return s;
		}

		// ---- reading ----

		/// <summary>Every binding source of the action: (controller, element map) pairs of the enabled maps.</summary>
		IEnumerable<KeyValuePair<Controller, ActionElementMap>> Bindings(int actionId)
		{
			foreach (Controller c in controllers.Controllers)
			{
				if (!c.enabled)
					continue;
				foreach (ControllerMap map in controllers.maps.GetMaps(c.type, c.id))
				{
					if (!map.enabled)
						continue;
					foreach (ActionElementMap m in map.ElementMapsWithAction(actionId))
						yield return new KeyValuePair<Controller, ActionElementMap>(c, m);
				}
			}
		}

		/// <summary>The action's value from all sources, -1..1.</summary>
		public float GetAxis(string actionName)
		{
			if (!isPlaying)
				return 0f;
			float sum = 0f;
			Controller.State own;
			if (ownActions.TryGetValue(actionName, out own))
				sum += own.value;
			InputAction action = ReInput.mapping.GetAction(actionName);
			foreach (Controller c in controllers.Controllers)
				if (c.enabled)
					sum += c.GetActionValue(actionName);
			if (action != null)
				foreach (KeyValuePair<Controller, ActionElementMap> b in Bindings(action.id))
					sum += b.Value.GetValue(b.Key);
			return sum < -1f ? -1f : (sum > 1f ? 1f : sum);
		}

		public float GetAxis(int actionId)
		{
			InputAction action = ReInput.mapping.GetAction(actionId);
			return action != null ? GetAxis(action.name) : 0f;
		}

		/// <summary>
		/// This stub returns only the sign of GetAxis (1, -1 or 0), so a half-tilted stick that
		/// gives 0.5 reads as 1. Rewired's GetAxisRaw instead returns the analog value without dead
		/// zone, sensitivity or other axis processing.
		/// </summary>
		public float GetAxisRaw(string actionName)
		{
			float v = GetAxis(actionName);
			return v > 0f ? 1f : (v < 0f ? -1f : 0f);
		}

		public bool GetButton(string actionName) { return GetAxis(actionName) > 0f; }
		public bool GetNegativeButton(string actionName) { return GetAxis(actionName) < 0f; }
		public bool GetButton(int actionId) { return GetAxis(actionId) > 0f; }

		/// <summary>True during the frame in which a source of the action went down while the action is on.</summary>
		public bool GetButtonDown(string actionName)
		{
			return GetButton(actionName) && AnyEdge(actionName, true, true);
		}

		public bool GetNegativeButtonDown(string actionName)
		{
			return GetNegativeButton(actionName) && AnyEdge(actionName, true, false);
		}

		/// <summary>True during the frame in which a source of the action was let go and the action is off.</summary>
		public bool GetButtonUp(string actionName)
		{
			return isPlaying && !GetButton(actionName) && AnyEdge(actionName, false, true);
		}

		public bool GetNegativeButtonUp(string actionName)
		{
			return isPlaying && !GetNegativeButton(actionName) && AnyEdge(actionName, false, false);
		}

		public bool GetButtonDown(int actionId)
		{
			InputAction action = ReInput.mapping.GetAction(actionId);
			return action != null && GetButtonDown(action.name);
		}

		public bool GetButtonUp(int actionId)
		{
			InputAction action = ReInput.mapping.GetAction(actionId);
			return action != null && GetButtonUp(action.name);
		}

		public bool GetAnyButton()
		{
			foreach (InputAction a in ReInput.mapping.Actions)
				if (GetButton(a.name) || GetNegativeButton(a.name))
					return true;
			return false;
		}

		public bool GetAnyButtonDown()
		{
			foreach (InputAction a in ReInput.mapping.Actions)
				if (GetButtonDown(a.name) || GetNegativeButtonDown(a.name))
					return true;
			return false;
		}

		bool AnyEdge(string actionName, bool pressed, bool positive)
		{
			if (!isPlaying)
				return false;
			Controller.State own;
			if (ownActions.TryGetValue(actionName, out own) && (pressed ? own.PressedThisFrame : own.ReleasedThisFrame))
				return true;
			foreach (Controller c in controllers.Controllers)
				if (c.enabled && (pressed ? c.ActionPressedThisFrame(actionName) : c.ActionReleasedThisFrame(actionName)))
					return true;
			InputAction action = ReInput.mapping.GetAction(actionName);
			if (action == null)
				return false;
			foreach (KeyValuePair<Controller, ActionElementMap> b in Bindings(action.id))
			{
				ActionElementMap m = b.Value;
				if (m.elementType == ControllerElementType.Button && (m.axisContribution == Pole.Positive) != positive)
					continue;
				if (pressed ? b.Key.ElementPressedThisFrame(m) : b.Key.ElementReleasedThisFrame(m))
					return true;
			}
			return false;
		}

		public override string ToString() { return name; }

		/// <summary>The controllers assigned to a player, and its maps.</summary>
		public class ControllerHelper
		{
			readonly Player player;
			readonly List<Controller> assigned = new List<Controller>();

			internal ControllerHelper(Player player)
			{
				this.player = player;
				maps = new MapHelper(player);
			}

			public MapHelper maps { get; private set; }

			public IList<Controller> Controllers { get { return assigned.AsReadOnly(); } }
			public int controllerCount { get { return assigned.Count; } }
			public bool hasKeyboard { get { return Has(ControllerType.Keyboard); } }
			public bool hasMouse { get { return Has(ControllerType.Mouse); } }

			public int joystickCount
			{
				get
				{
					int n = 0;
					foreach (Controller c in assigned)
						if (c.type == ControllerType.Joystick)
							n++;
					return n;
				}
			}

			public IList<Joystick> Joysticks
			{
				get
				{
					List<Joystick> list = new List<Joystick>();
					foreach (Controller c in assigned)
						if (c is Joystick)
							list.Add((Joystick)c);
					return list;
				}
			}

			public Keyboard Keyboard { get { return hasKeyboard ? ReInput.controllers.Keyboard : null; } }
			public Mouse Mouse { get { return hasMouse ? ReInput.controllers.Mouse : null; } }

			bool Has(ControllerType type)
			{
				foreach (Controller c in assigned)
					if (c.type == type)
						return true;
				return false;
			}

			public bool ContainsController(Controller controller)
			{
				return assigned.Contains(controller);
			}

			/// <summary>Assigns the controller to this player (taking it from the others if asked) and loads its default maps if it has none.</summary>
			public void AddController(Controller controller, bool removeFromOtherPlayers)
			{
				if (controller == null || assigned.Contains(controller))
					return;
				if (removeFromOtherPlayers)
					foreach (Player other in ReInput.players.AllPlayers)
						if (other != player)
							other.controllers.RemoveController(controller);
				assigned.Add(controller);
				if (maps.GetMaps(controller.type, controller.id).Count == 0)
					maps.LoadDefaultMaps(controller.type, controller.id);
			}

			public void AddController(ControllerType type, int controllerId, bool removeFromOtherPlayers)
			{
				AddController(ReInput.controllers.GetController(type, controllerId), removeFromOtherPlayers);
			}

			public bool RemoveController(Controller controller)
			{
				return assigned.Remove(controller);
			}

			public bool RemoveController(ControllerType type, int controllerId)
			{
				return RemoveController(ReInput.controllers.GetController(type, controllerId));
			}

			public void ClearAllControllers()
			{
				assigned.Clear();
			}

			public void ClearControllersOfType(ControllerType type)
			{
				assigned.RemoveAll(c => c.type == type);
			}

			public Controller GetLastActiveController()
			{
				Controller best = null;
				int bestFrame = -1;
				foreach (Controller c in assigned)
				{
					int f = c.lastActiveFrame;
					if (f > bestFrame)
					{
						bestFrame = f;
						best = c;
					}
				}
				return best;
			}
		}

		/// <summary>The player's controller maps, kept per controller type and id.</summary>
		public class MapHelper
		{
			readonly Player player;
			readonly List<ControllerMap> all = new List<ControllerMap>();

			internal MapHelper(Player player)
			{
				this.player = player;
			}

			/// <summary>Appends the player's maps of that controller type to results (the list is not cleared).</summary>
			public void GetAllMaps(ControllerType controllerType, List<ControllerMap> results)
			{
				foreach (ControllerMap m in all)
					if (m.controllerType == controllerType)
						results.Add(m);
			}

			public IEnumerable<ControllerMap> GetAllMaps(ControllerType controllerType)
			{
				List<ControllerMap> list = new List<ControllerMap>();
				GetAllMaps(controllerType, list);
				return list;
			}

			public IEnumerable<ControllerMap> GetAllMaps()
			{
				return all.ToArray();
			}

			public IList<ControllerMap> GetMaps(ControllerType controllerType, int controllerId)
			{
				List<ControllerMap> list = new List<ControllerMap>();
				foreach (ControllerMap m in all)
					if (m.controllerType == controllerType && m.controllerId == controllerId)
						list.Add(m);
				return list;
			}

			public ControllerMap GetFirstMapInCategory(ControllerType controllerType, int controllerId, int categoryId)
			{
				foreach (ControllerMap m in all)
					if (m.controllerType == controllerType && m.controllerId == controllerId && m.categoryId == categoryId)
						return m;
				return null;
			}

			public void AddMap(ControllerMap map)
			{
				if (map == null || all.Contains(map))
					return;
				map.playerId = player.id;
				all.Add(map);
			}

			public bool RemoveMap(ControllerMap map)
			{
				return all.Remove(map);
			}

			public void ClearMaps(ControllerType controllerType)
			{
				all.RemoveAll(m => m.controllerType == controllerType);
			}

			public void SetAllMapsEnabled(bool state)
			{
				foreach (ControllerMap m in all)
					m.enabled = state;
			}

			/// <summary>
			/// Puts the user data's default bindings back into the player's maps of that controller type.
			/// Existing map objects are refilled in place, so lists that hold them stay valid.
			/// </summary>
			public void LoadDefaultMaps(ControllerType controllerType)
			{
				List<int> ids = new List<int>();
				foreach (ControllerMap m in all)
					if (m.controllerType == controllerType && !ids.Contains(m.controllerId))
						ids.Add(m.controllerId);
				if (ids.Count == 0)
				{
					if (controllerType == ControllerType.Keyboard || controllerType == ControllerType.Mouse)
						ids.Add(0);
					else
						foreach (Controller c in player.controllers.Controllers)
							if (c.type == controllerType)
								ids.Add(c.id);
				}
				foreach (int id in ids)
					LoadDefaultMaps(controllerType, id);
			}

			internal void LoadDefaultMaps(ControllerType controllerType, int controllerId)
			{
				IList<ControllerMap> existing = GetMaps(controllerType, controllerId);
				ControllerMap map = existing.Count > 0 ? existing[0] : null;
				if (map == null)
				{
					if (controllerType == ControllerType.Keyboard) map = new KeyboardMap();
					else if (controllerType == ControllerType.Mouse) map = new MouseMap();
					else if (controllerType == ControllerType.Joystick) map = new JoystickMap(controllerId);
					else map = new ControllerMap(controllerType, controllerId);
					AddMap(map);
				}
				for (int i = 1; i < existing.Count; i++)
					all.Remove(existing[i]);
				map.ClearElementMaps();
				map.enabled = true;
				ReInput.userData.FillDefaultMap(map);
			}
		}
	}
}
