// Stand-in for the Rewired input package (InputAction, ActionElementMap, ControllerMap and its
// Keyboard/Mouse/Joystick kinds): bindings of actions to controller elements, really kept, changed
// and searched (the control remapping job runs on them).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Rewired
{
	/// <summary>An action of the user data, named by string and by id.</summary>
	public class InputAction
	{
		public int id { get; private set; }
		public string name { get; private set; }
		public string descriptiveName { get; private set; }
		public InputActionType type { get; private set; }

		public InputAction(int id, string name, InputActionType type, string descriptiveName = null)
		{
			this.id = id;
			this.name = name;
			this.type = type;
			this.descriptiveName = descriptiveName ?? name;
		}

		public override string ToString() { return name; }
	}

	/// <summary>Binds one action to one element (key, button or axis) of a controller map.</summary>
	public class ActionElementMap
	{
		static int nextId = 1;

		/// <summary>-1 until the map is added to a ControllerMap.</summary>
		public int id { get; internal set; }
		public int actionId { get; internal set; }
		public ControllerElementType elementType { get; internal set; }
		public int elementIdentifierId { get; internal set; }
		public Pole axisContribution { get; internal set; }
		public AxisRange axisRange { get; internal set; }
		public bool invert { get; internal set; }
		public KeyboardKeyCode keyboardKeyCode { get; internal set; }
		public ModifierKey modifierKey1 { get; internal set; }
		public ModifierKey modifierKey2 { get; internal set; }
		public ModifierKey modifierKey3 { get; internal set; }
		public ControllerMap controllerMap { get; internal set; }

		public ActionElementMap(int actionId, ControllerElementType elementType, int elementIdentifierId)
		{
			id = -1;
			this.actionId = actionId;
			this.elementType = elementType;
			this.elementIdentifierId = elementIdentifierId;
			axisContribution = Pole.Positive;
			axisRange = AxisRange.Full;
		}

		/// <summary>A keyboard binding; the key is the element.</summary>
		public ActionElementMap(int actionId, ControllerElementType elementType, Pole axisContribution,
			KeyboardKeyCode keyboardKeyCode, ModifierKey modifierKey1, ModifierKey modifierKey2, ModifierKey modifierKey3)
			: this(actionId, elementType, (int)keyboardKeyCode)
		{
			this.axisContribution = axisContribution;
			this.keyboardKeyCode = keyboardKeyCode;
			this.modifierKey1 = modifierKey1;
			this.modifierKey2 = modifierKey2;
			this.modifierKey3 = modifierKey3;
		}

		internal void AssignId() { id = nextId++; }

		internal ControllerType controllerType
		{
			get { return controllerMap != null ? controllerMap.controllerType : (keyboardKeyCode != KeyboardKeyCode.None ? ControllerType.Keyboard : ControllerType.Joystick); }
		}

		/// <summary>The Unity key of a keyboard binding; KeyCode.None for other controllers.</summary>
		public KeyCode keyCode
		{
			get { return controllerType == ControllerType.Keyboard ? (KeyCode)(int)keyboardKeyCode : KeyCode.None; }
		}

		public ModifierKeyFlags modifierKeyFlags
		{
			get { return Keyboard.ToFlags(modifierKey1) | Keyboard.ToFlags(modifierKey2) | Keyboard.ToFlags(modifierKey3); }
		}

		public bool hasModifiers
		{
			get { return modifierKeyFlags != ModifierKeyFlags.None; }
		}

		/// <summary>The element's name ("W", "Left Arrow", "Left Mouse Button", ...); "None" when unbound.</summary>
		public string elementIdentifierName
		{
			get
			{
				if (controllerType == ControllerType.Keyboard)
					return Keyboard.GetKeyName(keyboardKeyCode);
				Controller controller = controllerMap != null ? controllerMap.controller : null;
				ControllerElementIdentifier ident = controller != null ? controller.GetElementIdentifierById(elementIdentifierId) : null;
				return ident != null ? ident.name : "None";
			}
		}

		public string actionDescriptiveName
		{
			get
			{
				InputAction action = ReInput.mapping.GetAction(actionId);
				return action != null ? action.descriptiveName : string.Empty;
			}
		}

		/// <summary>The value this binding gives its action now: -1..1 (0 when its element is idle).</summary>
		internal float GetValue(Controller controller)
		{
			float raw = controller.GetElementValue(this);
			if (elementType == ControllerElementType.Button)
			{
				if (raw == 0f)
					return 0f;
				float v = axisContribution == Pole.Negative ? -1f : 1f;
				return invert ? -v : v;
			}
			if (axisRange == AxisRange.Positive)
				raw = raw > 0f ? raw : 0f;
			else if (axisRange == AxisRange.Negative)
				raw = raw < 0f ? raw : 0f;
			return invert ? -raw : raw;
		}

		/// <summary>Same element (and modifiers) on the same kind of controller.</summary>
		internal bool UsesSameElement(ActionElementMap other)
		{
			if (elementType != other.elementType || elementIdentifierId != other.elementIdentifierId)
				return false;
			if (controllerType == ControllerType.Keyboard || other.keyboardKeyCode != KeyboardKeyCode.None)
				return keyboardKeyCode != KeyboardKeyCode.None && keyboardKeyCode == other.keyboardKeyCode
					&& modifierKeyFlags == other.modifierKeyFlags;
			return true;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("ActionElementMap id=").Append(id)
				.Append(" action=").Append(actionId);
			InputAction action = ReInput.mapping.GetAction(actionId);
			if (action != null)
				sb.Append(" (").Append(action.name).Append(')');
			sb.Append(" element=").Append(elementIdentifierName)
				.Append(" type=").Append(elementType)
				.Append(" pole=").Append(axisContribution);
			return sb.ToString();
		}
	}

	/// <summary>The bindings of one player for one controller: a list of ActionElementMaps.</summary>
	public class ControllerMap
	{
		static int nextId = 1;

		readonly List<ActionElementMap> elementMaps = new List<ActionElementMap>();

		public int id { get; private set; }
		public int categoryId { get; internal set; }
		public int layoutId { get; internal set; }
		public ControllerType controllerType { get; private set; }
		public int controllerId { get; internal set; }
		public bool enabled { get; set; }
		/// <summary>The player that owns the map (its id), -1 when none.</summary>
		public int playerId { get; internal set; }

		public ControllerMap(ControllerType controllerType, int controllerId)
		{
			id = nextId++;
			this.controllerType = controllerType;
			this.controllerId = controllerId;
			enabled = true;
			playerId = -1;
		}

		public Controller controller
		{
			get { return ReInput.controllers.GetController(controllerType, controllerId); }
		}

		public int elementMapCount { get { return elementMaps.Count; } }

		public IList<ActionElementMap> AllMaps { get { return elementMaps.AsReadOnly(); } }

		public IEnumerable<ActionElementMap> ButtonMaps
		{
			get
			{
				foreach (ActionElementMap m in elementMaps.ToArray())
					if (m.elementType == ControllerElementType.Button)
						yield return m;
			}
		}

		public IEnumerable<ActionElementMap> AxisMaps
		{
			get
			{
				foreach (ActionElementMap m in elementMaps.ToArray())
					if (m.elementType == ControllerElementType.Axis)
						yield return m;
			}
		}

		static int ActionId(string actionName)
		{
			InputAction action = ReInput.mapping.GetAction(actionName);
			return action != null ? action.id : -1;
		}

		public ActionElementMap GetElementMap(int elementMapId)
		{
			foreach (ActionElementMap m in elementMaps)
				if (m.id == elementMapId)
					return m;
			return null;
		}

		public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId)
		{
			foreach (ActionElementMap m in elementMaps.ToArray())
				if (m.actionId == actionId)
					yield return m;
		}

		public IEnumerable<ActionElementMap> ElementMapsWithAction(string actionName)
		{
			return ElementMapsWithAction(ActionId(actionName));
		}

		/// <summary>Appends this map's element maps of the action to results; returns how many were added.</summary>
		public int GetElementMapsWithAction(string actionName, List<ActionElementMap> results)
		{
			int count = 0;
			foreach (ActionElementMap m in ElementMapsWithAction(actionName))
			{
				results.Add(m);
				count++;
			}
			return count;
		}

		public IEnumerable<ActionElementMap> GetButtonMapsWithAction(string actionName)
		{
			int actionId = ActionId(actionName);
			foreach (ActionElementMap m in elementMaps.ToArray())
				if (m.actionId == actionId && m.elementType == ControllerElementType.Button)
					yield return m;
		}

		public bool ContainsAction(int actionId)
		{
			foreach (ActionElementMap m in elementMaps)
				if (m.actionId == actionId)
					return true;
			return false;
		}

		/// <summary>Adds a binding built from the assignment; returns false when the action is unknown.</summary>
		public bool CreateElementMap(ElementAssignment assignment)
		{
			if (ReInput.mapping.GetAction(assignment.actionId) == null)
				return false;
			ActionElementMap m;
			if (controllerType == ControllerType.Keyboard)
			{
				KeyboardKeyCode key = (KeyboardKeyCode)(int)assignment.keyboardKey;
				if (key == KeyboardKeyCode.None)
					return false;
				m = new ActionElementMap(assignment.actionId, ControllerElementType.Button, assignment.axisContribution,
					key, ModifierKey.None, ModifierKey.None, ModifierKey.None);
				Keyboard.SplitFlags(assignment.modifierKeyFlags, m);
			}
			else
			{
				m = new ActionElementMap(assignment.actionId, assignment.elementType, assignment.elementIdentifierId);
				m.axisContribution = assignment.axisContribution;
			}
			m.axisRange = assignment.axisRange;
			m.invert = assignment.invert;
			Add(m);
			return true;
		}

		/// <summary>Binds a key (keyboard maps) to the action and pole.</summary>
		public bool CreateElementMap(int actionId, Pole axisContribution, KeyCode keyCode, ModifierKeyFlags modifierKeyFlags)
		{
			return CreateElementMap(new ElementAssignment(controllerType, ControllerElementType.Button, (int)keyCode,
				AxisRange.Full, keyCode, modifierKeyFlags, actionId, axisContribution, false));
		}

		/// <summary>Binds an element (mouse or joystick maps) to the action and pole.</summary>
		public bool CreateElementMap(int actionId, Pole axisContribution, int elementIdentifierId, ControllerElementType elementType, AxisRange axisRange, bool invert)
		{
			return CreateElementMap(new ElementAssignment(controllerType, elementType, elementIdentifierId,
				axisRange, KeyCode.None, ModifierKeyFlags.None, actionId, axisContribution, invert));
		}

		internal void Add(ActionElementMap m)
		{
			m.controllerMap = this;
			m.AssignId();
			elementMaps.Add(m);
		}

		public bool DeleteElementMap(int elementMapId)
		{
			for (int i = 0; i < elementMaps.Count; i++)
			{
				if (elementMaps[i].id == elementMapId)
				{
					elementMaps[i].controllerMap = null;
					elementMaps.RemoveAt(i);
					return true;
				}
			}
			return false;
		}

		public bool DeleteElementMapsWithAction(int actionId)
		{
			bool removed = false;
			for (int i = elementMaps.Count - 1; i >= 0; i--)
			{
				if (elementMaps[i].actionId == actionId)
				{
					elementMaps[i].controllerMap = null;
					elementMaps.RemoveAt(i);
					removed = true;
				}
			}
			return removed;
		}

		public bool DeleteElementMapsWithAction(string actionName)
		{
			return DeleteElementMapsWithAction(ActionId(actionName));
		}

		public void ClearElementMaps()
		{
			foreach (ActionElementMap m in elementMaps)
				m.controllerMap = null;
			elementMaps.Clear();
		}

		/// <summary>The bindings of this map that use the same element as the proposed one (itself excepted).</summary>
		public IEnumerable<ElementAssignmentConflictInfo> ElementAssignmentConflicts(ActionElementMap actionElementMap)
		{
			List<ElementAssignmentConflictInfo> conflicts = new List<ElementAssignmentConflictInfo>();
			foreach (ActionElementMap m in elementMaps)
			{
				if (m == actionElementMap || (actionElementMap.id >= 0 && m.id == actionElementMap.id))
					continue;
				if (m.UsesSameElement(actionElementMap))
					conflicts.Add(new ElementAssignmentConflictInfo(this, m));
			}
			return conflicts;
		}

		public bool DoesElementAssignmentConflict(ActionElementMap actionElementMap)
		{
			foreach (ElementAssignmentConflictInfo c in ElementAssignmentConflicts(actionElementMap))
				return true;
			return false;
		}

		/// <summary>Deletes every binding that conflicts with the proposed one; true when any was removed.</summary>
		public bool RemoveElementAssignmentConflicts(ActionElementMap actionElementMap)
		{
			bool removed = false;
			foreach (ElementAssignmentConflictInfo c in ElementAssignmentConflicts(actionElementMap))
				removed |= DeleteElementMap(c.elementMapId);
			return removed;
		}

		public override string ToString()
		{
			return controllerType + "Map id=" + id + " controller=" + controllerId + " bindings=" + elementMaps.Count;
		}
	}

	public class KeyboardMap : ControllerMap
	{
		public KeyboardMap() : base(ControllerType.Keyboard, 0) { }
	}

	public class MouseMap : ControllerMap
	{
		public MouseMap() : base(ControllerType.Mouse, 0) { }
	}

	public class JoystickMap : ControllerMap
	{
		public JoystickMap(int joystickId) : base(ControllerType.Joystick, joystickId) { }
	}
}
