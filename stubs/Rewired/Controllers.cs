// Stand-in for the Rewired input package (Controller, Keyboard, Mouse, Joystick): no device. The
// state of keys, buttons and axes is set by the start or a test:
//   ReInput.controllers.Keyboard.SetKey(KeyCode.W, true);           // a key, read through the maps
//   ReInput.controllers.Mouse.SetButton(0, true);                   // Left Mouse Button
//   ReInput.controllers.Mouse.SetAxis(0, 0.5f);                     // Mouse Horizontal
//   Joystick pad = ReInput.controllers.ConnectJoystick("Pad");      // plug a pad in
//   pad.SetButton(0, true); pad.SetAxis(1, -1f);                    // its elements
//   pad.SetActionButton("Confirm", true);                           // or an action straight away,
//   pad.SetActionAxis("MoveHorizontal", -1f);                       // whatever the maps
// A key set on the keyboard is seen by UnityEngine.Input too, as a real key is.
// A change made between frames is a "down"/"up" edge during the next frame: the frame ends at
// InputManager.LateUpdate (or ReInput.EndFrame() where no InputManager runs).
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	/// <summary>A device. Its element and action states are held here and set by the start or a test.</summary>
	public abstract class Controller
	{
		internal class State
		{
			public float value;
			public int pressFrame = -1;
			public int releaseFrame = -1;

			public void Set(float newValue)
			{
				bool wasActive = value != 0f;
				bool isActive = newValue != 0f;
				value = newValue;
				if (!wasActive && isActive)
					pressFrame = ReInput.currentFrame;
				else if (wasActive && !isActive)
					releaseFrame = ReInput.currentFrame;
			}

			public bool PressedThisFrame { get { return value != 0f && pressFrame == ReInput.currentFrame; } }
			public bool ReleasedThisFrame { get { return value == 0f && releaseFrame == ReInput.currentFrame; } }
		}

		readonly Dictionary<int, State> elements = new Dictionary<int, State>();
		readonly Dictionary<string, State> actions = new Dictionary<string, State>();
		protected readonly List<ControllerElementIdentifier> buttonIdentifiers = new List<ControllerElementIdentifier>();
		protected readonly List<ControllerElementIdentifier> axisIdentifiers = new List<ControllerElementIdentifier>();

		public int id { get; internal set; }
		public string name { get; protected set; }
		public string hardwareName { get { return name; } }
		public ControllerType type { get; private set; }
		public bool enabled { get; set; }
		public bool isConnected { get; internal set; }
		/// <summary>The input frame in which an element or action of this device was last set active; -1 never.</summary>
		internal int lastActiveFrame = -1;

		protected Controller(ControllerType type, int id, string name)
		{
			this.type = type;
			this.id = id;
			this.name = name;
			enabled = true;
			isConnected = true;
		}

		public IList<ControllerElementIdentifier> ButtonElementIdentifiers { get { return buttonIdentifiers.AsReadOnly(); } }
		public IList<ControllerElementIdentifier> AxisElementIdentifiers { get { return axisIdentifiers.AsReadOnly(); } }
		public int buttonCount { get { return buttonIdentifiers.Count; } }
		public int axisCount { get { return axisIdentifiers.Count; } }

		public ControllerElementIdentifier GetElementIdentifierById(int elementIdentifierId)
		{
			foreach (ControllerElementIdentifier e in buttonIdentifiers)
				if (e.id == elementIdentifierId)
					return e;
			foreach (ControllerElementIdentifier e in axisIdentifiers)
				if (e.id == elementIdentifierId)
					return e;
			return null;
		}

		State GetState(int elementId, bool create)
		{
			return GetState(elements, elementId, create);
		}

		State GetActionState(string actionName, bool create)
		{
			return GetState(actions, actionName, create);
		}

		// The key's state; with create a missing one is added, else it is null.
		static State GetState<TKey>(Dictionary<TKey, State> states, TKey key, bool create)
		{
			State s;
			if (!states.TryGetValue(key, out s) && create)
			{
				s = new State();
				states[key] = s;
			}
			return s;
		}

		void MarkActive(bool active)
		{
			if (active)
				lastActiveFrame = ReInput.currentFrame;
		}

		// ---- input state setters (start / tests) ----

		/// <summary>Presses or releases the button with this index in ButtonElementIdentifiers.</summary>
		public void SetButton(int buttonIndex, bool pressed)
		{
			GetState(buttonIdentifiers[buttonIndex].id, true).Set(pressed ? 1f : 0f);
			MarkActive(pressed);
		}

		/// <summary>Sets the axis with this index in AxisElementIdentifiers (-1..1).</summary>
		public void SetAxis(int axisIndex, float value)
		{
			GetState(axisIdentifiers[axisIndex].id, true).Set(Mathf.Clamp(value, -1f, 1f));
			MarkActive(value != 0f);
		}

		/// <summary>Sets an element by its element identifier id.</summary>
		public void SetElementValue(int elementIdentifierId, float value)
		{
			GetState(elementIdentifierId, true).Set(Mathf.Clamp(value, -1f, 1f));
			MarkActive(value != 0f);
		}

		/// <summary>Presses or releases an action on this device directly, without going through the maps.</summary>
		public void SetActionButton(string actionName, bool pressed)
		{
			GetActionState(actionName, true).Set(pressed ? 1f : 0f);
			MarkActive(pressed);
		}

		/// <summary>Sets an axis action on this device directly (-1..1), without going through the maps.</summary>
		public void SetActionAxis(string actionName, float value)
		{
			GetActionState(actionName, true).Set(Mathf.Clamp(value, -1f, 1f));
			MarkActive(value != 0f);
		}

		/// <summary>Releases every element and action of this device.</summary>
		public void ClearInput()
		{
			foreach (State s in elements.Values)
				s.Set(0f);
			foreach (State s in actions.Values)
				s.Set(0f);
		}

		// ---- reading ----

		public bool GetButton(int buttonIndex)
		{
			State s = GetState(buttonIdentifiers[buttonIndex].id, false);
			return s != null && s.value != 0f;
		}

		public bool GetButtonDown(int buttonIndex)
		{
			State s = GetState(buttonIdentifiers[buttonIndex].id, false);
			return s != null && s.PressedThisFrame;
		}

		public bool GetButtonUp(int buttonIndex)
		{
			State s = GetState(buttonIdentifiers[buttonIndex].id, false);
			return s != null && s.ReleasedThisFrame;
		}

		public float GetAxis(int axisIndex)
		{
			State s = GetState(axisIdentifiers[axisIndex].id, false);
			return s != null ? s.value : 0f;
		}

		public bool GetAnyButton()
		{
			foreach (ControllerElementIdentifier e in buttonIdentifiers)
			{
				State s = GetState(e.id, false);
				if (s != null && s.value != 0f)
					return true;
			}
			return false;
		}

		public bool GetAnyButtonDown()
		{
			foreach (ControllerElementIdentifier e in buttonIdentifiers)
			{
				State s = GetState(e.id, false);
				if (s != null && s.PressedThisFrame)
					return true;
			}
			return false;
		}

		internal virtual float GetElementValue(ActionElementMap map)
		{
			State s = GetState(map.elementIdentifierId, false);
			return s != null ? s.value : 0f;
		}

		internal bool ElementPressedThisFrame(ActionElementMap map)
		{
			State s = GetState(map.elementIdentifierId, false);
			return s != null && s.PressedThisFrame;
		}

		internal bool ElementReleasedThisFrame(ActionElementMap map)
		{
			State s = GetState(map.elementIdentifierId, false);
			return s != null && s.ReleasedThisFrame;
		}

		internal float GetActionValue(string actionName)
		{
			State s = GetActionState(actionName, false);
			return s != null ? s.value : 0f;
		}

		internal bool ActionPressedThisFrame(string actionName)
		{
			State s = GetActionState(actionName, false);
			return s != null && s.PressedThisFrame;
		}

		internal bool ActionReleasedThisFrame(string actionName)
		{
			State s = GetActionState(actionName, false);
			return s != null && s.ReleasedThisFrame;
		}

		public override string ToString() { return name; }
	}

	/// <summary>The keyboard: its element ids are the KeyboardKeyCode (= Unity KeyCode) values.</summary>
	public class Keyboard : Controller
	{
		public Keyboard() : base(ControllerType.Keyboard, 0, "Keyboard") { }

		/// <summary>Presses or releases a key (start / tests); the engine's Input sees the same key.</summary>
		public void SetKey(KeyCode key, bool pressed)
		{
			SetElementValue((int)key, pressed ? 1f : 0f);
			Input.SetKey(key, pressed);
		}

		public bool GetKey(KeyCode key)
		{
			ActionElementMap probe = new ActionElementMap(0, ControllerElementType.Button, (int)key);
			return GetElementValue(probe) != 0f;
		}

		public bool GetKeyDown(KeyCode key)
		{
			return ElementPressedThisFrame(new ActionElementMap(0, ControllerElementType.Button, (int)key));
		}

		public bool GetKeyUp(KeyCode key)
		{
			return ElementReleasedThisFrame(new ActionElementMap(0, ControllerElementType.Button, (int)key));
		}

		internal override float GetElementValue(ActionElementMap map)
		{
			if (base.GetElementValue(map) == 0f)
				return 0f;
			// Modifier keys of the binding must be held too.
			ModifierKeyFlags flags = map.modifierKeyFlags;
			if ((flags & ModifierKeyFlags.Control) != 0 && !HeldEither(KeyCode.LeftControl, KeyCode.RightControl))
				return 0f;
			if ((flags & ModifierKeyFlags.Alt) != 0 && !HeldEither(KeyCode.LeftAlt, KeyCode.RightAlt))
				return 0f;
			if ((flags & ModifierKeyFlags.Shift) != 0 && !HeldEither(KeyCode.LeftShift, KeyCode.RightShift))
				return 0f;
			return 1f;
		}

		bool HeldEither(KeyCode a, KeyCode b)
		{
			return base.GetElementValue(new ActionElementMap(0, ControllerElementType.Button, (int)a)) != 0f
				|| base.GetElementValue(new ActionElementMap(0, ControllerElementType.Button, (int)b)) != 0f;
		}

		internal static ModifierKeyFlags ToFlags(ModifierKey key)
		{
			switch (key)
			{
				case ModifierKey.Control: return ModifierKeyFlags.Control;
				case ModifierKey.Alt: return ModifierKeyFlags.Alt;
				case ModifierKey.Shift: return ModifierKeyFlags.Shift;
				case ModifierKey.Command: return ModifierKeyFlags.Command;
				default: return ModifierKeyFlags.None;
			}
		}

		internal static void SplitFlags(ModifierKeyFlags flags, ActionElementMap into)
		{
			List<ModifierKey> keys = new List<ModifierKey>();
			if ((flags & ModifierKeyFlags.Control) != 0) keys.Add(ModifierKey.Control);
			if ((flags & ModifierKeyFlags.Alt) != 0) keys.Add(ModifierKey.Alt);
			if ((flags & ModifierKeyFlags.Shift) != 0) keys.Add(ModifierKey.Shift);
			if ((flags & ModifierKeyFlags.Command) != 0) keys.Add(ModifierKey.Command);
			into.modifierKey1 = keys.Count > 0 ? keys[0] : ModifierKey.None;
			into.modifierKey2 = keys.Count > 1 ? keys[1] : ModifierKey.None;
			into.modifierKey3 = keys.Count > 2 ? keys[2] : ModifierKey.None;
		}

		/// <summary>A readable key name from Unity's KeyCode name: "A", "1" (Alpha1), "Left Arrow", "Space"; "None" when unbound.</summary>
		public static string GetKeyName(KeyboardKeyCode key)
		{
			if (key == KeyboardKeyCode.None)
				return "None";
			string raw = ((KeyCode)(int)key).ToString();
			if (raw.StartsWith("Alpha") && raw.Length == 6 && char.IsDigit(raw[5]))
				return raw.Substring(5);
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < raw.Length; i++)
			{
				char c = raw[i];
				if (i > 0 && ((char.IsUpper(c) && !char.IsUpper(raw[i - 1])) || (char.IsDigit(c) && !char.IsDigit(raw[i - 1]))))
					sb.Append(' ');
				sb.Append(c);
			}
			return sb.ToString();
		}
	}

	/// <summary>The mouse: axes Horizontal, Vertical, Wheel (ids 0-2), buttons Left, Right, Middle, 4-7 (ids 3-9).</summary>
	public class Mouse : Controller
	{
		public Mouse() : base(ControllerType.Mouse, 0, "Mouse")
		{
			axisIdentifiers.Add(new ControllerElementIdentifier(0, "Mouse Horizontal", ControllerElementType.Axis));
			axisIdentifiers.Add(new ControllerElementIdentifier(1, "Mouse Vertical", ControllerElementType.Axis));
			axisIdentifiers.Add(new ControllerElementIdentifier(2, "Mouse Wheel", ControllerElementType.Axis));
			buttonIdentifiers.Add(new ControllerElementIdentifier(3, "Left Mouse Button", ControllerElementType.Button));
			buttonIdentifiers.Add(new ControllerElementIdentifier(4, "Right Mouse Button", ControllerElementType.Button));
			buttonIdentifiers.Add(new ControllerElementIdentifier(5, "Mouse Button 3", ControllerElementType.Button));
			buttonIdentifiers.Add(new ControllerElementIdentifier(6, "Mouse Button 4", ControllerElementType.Button));
			buttonIdentifiers.Add(new ControllerElementIdentifier(7, "Mouse Button 5", ControllerElementType.Button));
			buttonIdentifiers.Add(new ControllerElementIdentifier(8, "Mouse Button 6", ControllerElementType.Button));
			buttonIdentifiers.Add(new ControllerElementIdentifier(9, "Mouse Button 7", ControllerElementType.Button));
		}

		/// <summary>Screen position of the pointer (start / tests set it).</summary>
		public Vector2 screenPosition { get; set; }
	}

	/// <summary>A game pad: axes 0..axisCount-1 ("Axis n"), then buttons ("Button n").</summary>
	public class Joystick : Controller
	{
		public Joystick(int id, string name, int axisCount = 6, int buttonCount = 16)
			: base(ControllerType.Joystick, id, name)
		{
			for (int i = 0; i < axisCount; i++)
				axisIdentifiers.Add(new ControllerElementIdentifier(i, "Axis " + (i + 1), ControllerElementType.Axis));
			for (int i = 0; i < buttonCount; i++)
				buttonIdentifiers.Add(new ControllerElementIdentifier(axisCount + i, "Button " + (i + 1), ControllerElementType.Button));
		}
	}
}
