using System.Collections.Generic;
using Rewired;
using UnityEngine;

/// <summary>
/// The input of one hero: the Rewired player of the hero's slot and the controllers that
/// InputController claimed for it. Buttons and axes are read through that Rewired player, so
/// remapped keys apply. The scheme (keyboard and mouse, or gamepad) follows the controller used last.
/// </summary>
public class ChaosInputDevice
{
	public enum InputScheme { Keyboard, Gamepad }

	/// <summary>Keyboard players aim at the mouse pointer (InputSettings.useMouseAim).</summary>
	public static bool allowMouseAim = true;

	/// <summary>Keyboard players dash toward the mouse pointer (InputSettings.useMouseDash); needs allowMouseAim.</summary>
	public static bool allowMouseDash = false;

	/// <summary>Gamepad aim comes only from the aim stick, so aim and movement use separate sticks.</summary>
	public static bool lockControllerAim = false;

	/// <summary>A hero that holds a gamepad keeps the gamepad scheme even when its keyboard or mouse is used.</summary>
	public static bool lockControllerInput = false;

	const string moveHorizontalAction = "MoveHorizontal";
	const string moveVerticalAction = "MoveVertical";
	const string aimHorizontalAction = "AimHorizontal";
	const string aimVerticalAction = "AimVertical";

	/// <summary>The hero driven by this device; null until it is spawned.</summary>
	public Player player;

	/// <summary>The Rewired player of the hero's slot.</summary>
	public Rewired.Player rewiredPlayer { get; private set; }

	/// <summary>The controllers claimed for this device (a keyboard comes with the mouse).</summary>
	public readonly List<Controller> controllers = new List<Controller>();

	public ChaosInputDevice(Rewired.Player rewiredPlayer)
	{
		this.rewiredPlayer = rewiredPlayer;
	}

	public int controllerCount
	{
		get { return controllers.Count; }
	}

	public void SetPlayer(Player newPlayer)
	{
		player = newPlayer;
	}

	public bool HasControllerType(ControllerType type)
	{
		foreach (Controller c in controllers)
		{
			if (c.type == type)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Gamepad when the controller used last is a pad (or, with lockControllerInput, when the device
	/// holds one); keyboard otherwise.
	/// </summary>
	public InputScheme inputScheme
	{
		get
		{
			bool hasPad = HasControllerType(ControllerType.Joystick);
			if (!hasPad)
			{
				return InputScheme.Keyboard;
			}
			if (lockControllerInput || (!HasControllerType(ControllerType.Keyboard) && !HasControllerType(ControllerType.Mouse)))
			{
				return InputScheme.Gamepad;
			}
			Controller last = null;
			if (rewiredPlayer != null)
			{
				last = rewiredPlayer.controllers.GetLastActiveController();
			}
			if (last == null || !controllers.Contains(last))
			{
				// Nothing used yet: the first claimed controller decides.
				last = controllers[0];
			}
			return last.type == ControllerType.Joystick ? InputScheme.Gamepad : InputScheme.Keyboard;
		}
	}

	/// <summary>The keyboard scheme aims with the mouse pointer when the settings allow it.</summary>
	public bool IsMouseAim
	{
		get { return allowMouseAim && inputScheme == InputScheme.Keyboard; }
	}

	// ---- buttons ----

	public bool GetButton(string actionName)
	{
		return rewiredPlayer != null && rewiredPlayer.GetButton(actionName);
	}

	public bool GetButtonDown(string actionName)
	{
		return rewiredPlayer != null && rewiredPlayer.GetButtonDown(actionName);
	}

	public bool GetButtonUp(string actionName)
	{
		return rewiredPlayer != null && rewiredPlayer.GetButtonUp(actionName);
	}

	/// <summary>True in the frame the movement input starts pointing that way.</summary>
	public bool DirectionWasPressed(InputDirection direction)
	{
		if (rewiredPlayer == null)
		{
			return false;
		}
		switch (direction)
		{
			case InputDirection.Up: return rewiredPlayer.GetButtonDown(moveVerticalAction);
			case InputDirection.Down: return rewiredPlayer.GetNegativeButtonDown(moveVerticalAction);
			case InputDirection.Right: return rewiredPlayer.GetButtonDown(moveHorizontalAction);
			case InputDirection.Left: return rewiredPlayer.GetNegativeButtonDown(moveHorizontalAction);
		}
		return false;
	}

	// ---- vectors ----

	/// <summary>The movement input (left stick or movement keys), each axis -1..1.</summary>
	public Vector2 GetMoveVector()
	{
		if (rewiredPlayer == null)
		{
			return Vector2.zero;
		}
		return new Vector2(rewiredPlayer.GetAxis(moveHorizontalAction), rewiredPlayer.GetAxis(moveVerticalAction));
	}

	/// <summary>
	/// The aim direction, unit length or zero: toward the mouse pointer with mouse aim; the aim
	/// stick on a gamepad (falling back to the movement stick unless lockControllerAim); the
	/// movement keys otherwise.
	/// </summary>
	public Vector2 GetAimVector()
	{
		Vector2 aim;
		if (IsMouseAim && TryGetMouseOffset(out aim))
		{
			return aim.normalized;
		}

		if (inputScheme == InputScheme.Gamepad && rewiredPlayer != null)
		{
			aim = new Vector2(rewiredPlayer.GetAxis(aimHorizontalAction), rewiredPlayer.GetAxis(aimVerticalAction));
			if (aim != Vector2.zero || lockControllerAim)
			{
				return aim.normalized;
			}
		}

		return GetMoveVector().normalized;
	}

	/// <summary>Squared world distance from the hero to the mouse pointer (0 when it cannot be told).</summary>
	public float GetSqMouseDist
	{
		get
		{
			Vector2 offset;
			return TryGetMouseOffset(out offset) ? offset.sqrMagnitude : 0f;
		}
	}

	/// <summary>World distance from the hero to the mouse pointer (0 when it cannot be told).</summary>
	public float GetMouseDist
	{
		get { return Mathf.Sqrt(GetSqMouseDist); }
	}

	/// <summary>
	/// The world offset from the hero to the mouse pointer, through the main camera: the pointer's
	/// place on screen is turned into world units by the camera's scale around the hero.
	/// </summary>
	bool TryGetMouseOffset(out Vector2 offset)
	{
		offset = Vector2.zero;
		Camera cam = Camera.main;
		if (player == null || cam == null || Screen.width <= 0 || Screen.height <= 0)
		{
			return false;
		}

		Vector3 origin = player.transform.position;
		Vector3 heroVp = cam.WorldToViewportPoint(origin);
		Vector3 rightVp = cam.WorldToViewportPoint(origin + Vector3.right);
		Vector3 upVp = cam.WorldToViewportPoint(origin + Vector3.up);
		Vector3 mouse = Input.mousePosition;
		Vector2 mouseVp = new Vector2(mouse.x / Screen.width, mouse.y / Screen.height);

		// Viewport units per world unit along each axis (a 2D camera is not rotated).
		float perUnitX = rightVp.x - heroVp.x;
		float perUnitY = upVp.y - heroVp.y;
		if (perUnitX == 0f || perUnitY == 0f)
		{
			return false;
		}
		offset = new Vector2((mouseVp.x - heroVp.x) / perUnitX, (mouseVp.y - heroVp.y) / perUnitY);
		return true;
	}
}
