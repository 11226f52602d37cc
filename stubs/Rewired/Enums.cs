// Stand-in for the Rewired input package (Rewired enums and small value types: ControllerType,
// ControllerElementType, AxisRange, Pole, ModifierKey(Flags), KeyboardKeyCode, InputActionType,
// ControllerElementIdentifier, ElementAssignment, ElementAssignmentConflictInfo): plain, no device.
using System;
using UnityEngine;

namespace Rewired
{
	public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2, Custom = 20 }

	public enum ControllerElementType { Axis = 0, Button = 1, CompoundElement = 2 }

	public enum AxisRange { Full = 0, Positive = 1, Negative = 2 }

	/// <summary>Which side of an axis action a button drives (a key bound Negative to MoveVertical gives -1).</summary>
	public enum Pole { Positive = 0, Negative = 1 }

	public enum ModifierKey { None = 0, Control = 1, Alt = 2, Shift = 3, Command = 4 }

	[Flags]
	public enum ModifierKeyFlags { None = 0, Control = 1, Alt = 2, Shift = 4, Command = 8 }

	public enum InputActionType { Axis = 0, Button = 1 }

	/// <summary>
	/// A keyboard key. Its values are Unity's KeyCode values for every supported key (the game casts
	/// one into the other), so the names come from UnityEngine.KeyCode.
	/// </summary>
	public enum KeyboardKeyCode { None = 0 }

	/// <summary>Names one element (axis or button) of a controller.</summary>
	public class ControllerElementIdentifier
	{
		public int id { get; private set; }
		public string name { get; private set; }
		public ControllerElementType elementType { get; private set; }

		public ControllerElementIdentifier(int id, string name, ControllerElementType elementType)
		{
			this.id = id;
			this.name = name;
			this.elementType = elementType;
		}

		public override string ToString() { return name; }
	}

	/// <summary>What to bind in a ControllerMap.CreateElementMap call.</summary>
	public struct ElementAssignment
	{
		public ControllerType type;
		public ControllerElementType elementType;
		public int elementIdentifierId;
		public AxisRange axisRange;
		public KeyCode keyboardKey;
		public ModifierKeyFlags modifierKeyFlags;
		public int actionId;
		public Pole axisContribution;
		public bool invert;
		public int elementMapId;

		public ElementAssignment(ControllerType type, ControllerElementType elementType, int elementIdentifierId,
			AxisRange axisRange, KeyCode keyboardKey, ModifierKeyFlags modifierKeyFlags, int actionId,
			Pole axisContribution, bool invert)
		{
			this.type = type;
			this.elementType = elementType;
			this.elementIdentifierId = elementIdentifierId;
			this.axisRange = axisRange;
			this.keyboardKey = keyboardKey;
			this.modifierKeyFlags = modifierKeyFlags;
			this.actionId = actionId;
			this.axisContribution = axisContribution;
			this.invert = invert;
			this.elementMapId = -1;
		}
	}

	/// <summary>One existing element map that a proposed binding would clash with.</summary>
	public struct ElementAssignmentConflictInfo
	{
		public int controllerMapId;
		public int elementMapId;
		public int actionId;
		public int elementIdentifierId;
		public ControllerElementType elementType;
		public KeyCode keyCode;

		internal ElementAssignmentConflictInfo(ControllerMap map, ActionElementMap existing)
		{
			controllerMapId = map.id;
			elementMapId = existing.id;
			actionId = existing.actionId;
			elementIdentifierId = existing.elementIdentifierId;
			elementType = existing.elementType;
			keyCode = existing.keyCode;
		}
	}
}
