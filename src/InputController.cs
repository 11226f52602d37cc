using System.Collections.Generic;
using Rewired;
using UnityEngine;

/// <summary>
/// Hands the controllers out to the heroes and answers menu input from any device.
/// Each hero slot uses the Rewired player of the same id; the controllers a ChaosInputDevice holds
/// are claimed and cannot be claimed again until released. Controllers nobody holds stay readable:
/// the keyboard and mouse go to the first Rewired player, pads to the system player.
/// </summary>
public static class InputController
{
	static readonly List<ChaosInputDevice> devices = new List<ChaosInputDevice>();

	/// <summary>The Rewired players of the hero slots (the system player left out).</summary>
	public static IList<Rewired.Player> Players
	{
		get { return ReInput.players.Players; }
	}

	/// <summary>Drops devices of a Rewired set-up that has been replaced, and pads that were unplugged.</summary>
	static void Prune()
	{
		devices.RemoveAll(d => d.rewiredPlayer == null || ReInput.players.GetPlayer(d.rewiredPlayer.id) != d.rewiredPlayer);
		foreach (ChaosInputDevice d in devices)
		{
			d.controllers.RemoveAll(c => !c.isConnected);
		}
	}

	static bool IsClaimed(Controller controller)
	{
		foreach (ChaosInputDevice dev in devices)
		{
			if (dev.controllers.Contains(controller))
			{
				return true;
			}
		}
		return false;
	}

	static bool IsAssigned(Controller controller)
	{
		foreach (Rewired.Player p in ReInput.players.AllPlayers)
		{
			if (p.controllers.ContainsController(controller))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>Gives the controllers that no Rewired player holds to their keeper, so they can be read.</summary>
	static void AssignUnownedControllers()
	{
		foreach (Controller c in ReInput.controllers.Controllers)
		{
			if (!c.isConnected || IsAssigned(c))
			{
				continue;
			}
			Rewired.Player keeper = c.type == ControllerType.Joystick || Players.Count == 0 ? ReInput.players.SystemPlayer : Players[0];
			keeper.controllers.AddController(c, false);
		}
	}

	/// <summary>The keyboard and mouse are claimed together.</summary>
	static List<Controller> WithPartners(Controller controller)
	{
		List<Controller> list = new List<Controller> { controller };
		if (controller.type == ControllerType.Keyboard)
		{
			list.Add(ReInput.controllers.Mouse);
		}
		else if (controller.type == ControllerType.Mouse)
		{
			list.Insert(0, ReInput.controllers.Keyboard);
		}
		return list;
	}

	static void Claim(ChaosInputDevice dev, Controller controller)
	{
		if (dev.controllers.Contains(controller))
		{
			return;
		}
		dev.controllers.Add(controller);
		dev.rewiredPlayer.controllers.AddController(controller, true);
	}

	/// <summary>The device of the Rewired player (the last one listed), made and listed if it has none.</summary>
	static ChaosInputDevice DeviceOf(Rewired.Player rewiredPlayer)
	{
		ChaosInputDevice dev = null;
		foreach (ChaosInputDevice d in devices)
		{
			if (d.rewiredPlayer == rewiredPlayer)
			{
				dev = d;
			}
		}
		if (dev == null)
		{
			dev = new ChaosInputDevice(rewiredPlayer);
			devices.Add(dev);
		}
		return dev;
	}

	/// <summary>
	/// Claims the controller (with the mouse, for the keyboard) for the hero slot playerID.
	/// Null when the controller is already claimed or the slot has no Rewired player.
	/// </summary>
	public static ChaosInputDevice ClaimController(int playerID, Controller controller)
	{
		Prune();
		if (controller == null || IsClaimed(controller))
		{
			return null;
		}
		Rewired.Player rewiredPlayer = ReInput.players.GetPlayer(playerID);
		if (rewiredPlayer == null)
		{
			return null;
		}

		ChaosInputDevice dev = DeviceOf(rewiredPlayer);
		foreach (Controller c in WithPartners(controller))
		{
			if (!IsClaimed(c))
			{
				Claim(dev, c);
			}
		}
		return dev;
	}

	/// <summary>
	/// A device for a hero spawned without one: it claims every controller that is still free
	/// (none may be left; the device then reads only input set on its Rewired player).
	/// </summary>
	public static ChaosInputDevice ClaimFreeController(Player player)
	{
		Prune();
		int playerID = player != null ? player.playerID : 0;
		Rewired.Player rewiredPlayer = ReInput.players.GetPlayer(playerID);
		if (rewiredPlayer == null)
		{
			return null;
		}

		ChaosInputDevice dev = DeviceOf(rewiredPlayer);
		foreach (Controller c in ReInput.controllers.Controllers)
		{
			if (c.isConnected && !IsClaimed(c))
			{
				Claim(dev, c);
			}
		}
		dev.player = player;
		return dev;
	}

	/// <summary>Gives the device's controllers back; they can be claimed again.</summary>
	public static void ReleaseControllers(ChaosInputDevice dev)
	{
		if (dev == null)
		{
			return;
		}
		foreach (Controller c in dev.controllers)
		{
			if (dev.rewiredPlayer != null)
			{
				dev.rewiredPlayer.controllers.RemoveController(c);
			}
		}
		dev.controllers.Clear();
		devices.Remove(dev);
		AssignUnownedControllers();
	}

	/// <summary>Puts the default bindings back into every player's maps.</summary>
	public static void LoadDefaultMaps()
	{
		foreach (Rewired.Player p in ReInput.players.AllPlayers)
		{
			p.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
			p.controllers.maps.LoadDefaultMaps(ControllerType.Mouse);
			p.controllers.maps.LoadDefaultMaps(ControllerType.Joystick);
		}
	}

	/// <summary>The controller through which the player's input came, for a player whose action fired.</summary>
	static Controller SourceController(Rewired.Player p)
	{
		Controller c = p.controllers.GetLastActiveController();
		if (c == null && p.controllers.controllerCount > 0)
		{
			c = p.controllers.Controllers[0];
		}
		// Input set on the player itself (no controller behind it) counts as the keyboard.
		return c ?? ReInput.controllers.Keyboard;
	}

	/// <summary>The controller of the first player (unowned controllers handed out first) for whom the check holds, or null.</summary>
	static Controller GetAnyDevice(System.Func<Rewired.Player, bool> check)
	{
		AssignUnownedControllers();
		foreach (Rewired.Player p in ReInput.players.AllPlayers)
		{
			if (check(p))
			{
				return SourceController(p);
			}
		}
		return null;
	}

	/// <summary>The controller that pressed the action this frame on any player, or null.</summary>
	public static Controller GetAnyDeviceButtonDown(string actionName)
	{
		return GetAnyDevice(p => p.GetButtonDown(actionName));
	}

	/// <summary>The controller that released the action this frame on any player, or null.</summary>
	public static Controller GetAnyDeviceButtonUp(string actionName)
	{
		return GetAnyDevice(p => p.GetButtonUp(actionName));
	}

	/// <summary>
	/// Whether any device points the movement input that way: held, or with pressedThisFrame only
	/// in the frame it starts.
	/// </summary>
	public static bool GetAnyDeviceDirection(InputDirection direction, bool pressedThisFrame = false)
	{
		AssignUnownedControllers();
		foreach (Rewired.Player p in ReInput.players.AllPlayers)
		{
			bool result = false;
			switch (direction)
			{
				case InputDirection.Up:
					result = pressedThisFrame ? p.GetButtonDown("MoveVertical") : p.GetButton("MoveVertical");
					break;
				case InputDirection.Down:
					result = pressedThisFrame ? p.GetNegativeButtonDown("MoveVertical") : p.GetNegativeButton("MoveVertical");
					break;
				case InputDirection.Right:
					result = pressedThisFrame ? p.GetButtonDown("MoveHorizontal") : p.GetButton("MoveHorizontal");
					break;
				case InputDirection.Left:
					result = pressedThisFrame ? p.GetNegativeButtonDown("MoveHorizontal") : p.GetNegativeButton("MoveHorizontal");
					break;
			}
			if (result)
			{
				return true;
			}
		}
		return false;
	}
}
