// Stand-in for the Rewired input package (Rewired.ReInput: players, controllers, mapping): no
// device. Set up from the InputManager's user data when that component wakes, or with the default
// user data on first use. Input state setters for the start and tests are on the controllers
// (ReInput.controllers.Keyboard.SetKey, .Mouse.SetButton, ConnectJoystick(...).SetActionButton, see
// Controllers.cs) and on the players (ReInput.players.GetPlayer(0).SetButton("Confirm", true)).
// ReInput.EndFrame() closes an input frame where no InputManager runs; ReInput.Reset() starts over.
using System.Collections.Generic;

namespace Rewired
{
	public static class ReInput
	{
		static bool ready;
		static PlayerHelper playerHelper;
		static ControllerHelper controllerHelper;
		static MappingHelper mappingHelper;
		static Data.UserData currentUserData;

		/// <summary>Counts input frames; a key set during frame N is "down" only while this is N.</summary>
		internal static int currentFrame;

		public static bool isReady { get { return ready; } }

		public static PlayerHelper players { get { EnsureReady(); return playerHelper; } }
		public static ControllerHelper controllers { get { EnsureReady(); return controllerHelper; } }
		public static MappingHelper mapping { get { EnsureReady(); return mappingHelper; } }

		internal static Data.UserData userData { get { EnsureReady(); return currentUserData; } }

		static void EnsureReady()
		{
			if (!ready)
				Initialize(null);
		}

		/// <summary>Builds actions, controllers and players from the user data (the default one when null).</summary>
		internal static void Initialize(Data.UserData data)
		{
			currentUserData = data ?? Data.UserData.CreateDefault();
			mappingHelper = new MappingHelper(currentUserData);
			controllerHelper = new ControllerHelper();
			playerHelper = new PlayerHelper();
			ready = true;
			playerHelper.SetSystemPlayer(new Player(Data.UserData.SystemPlayerId, "SYSTEM"));
			foreach (Data.UserData.PlayerInfo info in currentUserData.players)
			{
				Player p = new Player(info.id, info.name);
				playerHelper.Add(p);
				p.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard, 0);
				p.controllers.maps.LoadDefaultMaps(ControllerType.Mouse, 0);
				if (info.assignKeyboardOnStart)
				{
					p.controllers.AddController(controllerHelper.Keyboard, true);
					p.controllers.AddController(controllerHelper.Mouse, true);
				}
			}
		}

		internal static void Shutdown()
		{
			ready = false;
		}

		/// <summary>Ends the current input frame: "down" and "up" edges set so far stop counting.</summary>
		public static void EndFrame()
		{
			currentFrame++;
		}

		/// <summary>Drops every player, controller and map; the next use sets Rewired up again from the defaults.</summary>
		public static void Reset()
		{
			ready = false;
			playerHelper = null;
			controllerHelper = null;
			mappingHelper = null;
			currentUserData = null;
		}

		public class PlayerHelper
		{
			readonly List<Player> players = new List<Player>();
			Player systemPlayer;

			internal void Add(Player p) { players.Add(p); }
			internal void SetSystemPlayer(Player p) { systemPlayer = p; }

			public int playerCount { get { return players.Count; } }
			public int allPlayerCount { get { return players.Count + 1; } }
			public IList<Player> Players { get { return players.AsReadOnly(); } }
			public Player SystemPlayer { get { return systemPlayer; } }

			public IList<Player> AllPlayers
			{
				get
				{
					List<Player> all = new List<Player>(players);
					all.Add(systemPlayer);
					return all;
				}
			}

			public Player GetPlayer(int playerId)
			{
				if (playerId == Data.UserData.SystemPlayerId)
					return systemPlayer;
				foreach (Player p in players)
					if (p.id == playerId)
						return p;
				return null;
			}

			public Player GetPlayer(string playerName)
			{
				foreach (Player p in AllPlayers)
					if (p.name == playerName)
						return p;
				return null;
			}
		}

		public class ControllerHelper
		{
			readonly Keyboard keyboard = new Keyboard();
			readonly Mouse mouse = new Mouse();
			readonly List<Joystick> joysticks = new List<Joystick>();
			int nextJoystickId;

			public Keyboard Keyboard { get { return keyboard; } }
			public Mouse Mouse { get { return mouse; } }
			public IList<Joystick> Joysticks { get { return joysticks.AsReadOnly(); } }
			public int joystickCount { get { return joysticks.Count; } }

			/// <summary>The keyboard and the pads; the mouse goes with the keyboard and is not counted.</summary>
			public int controllerCount { get { return 1 + joysticks.Count; } }

			/// <summary>Keyboard, mouse, then the connected pads.</summary>
			public IList<Controller> Controllers
			{
				get
				{
					List<Controller> list = new List<Controller>();
					list.Add(keyboard);
					list.Add(mouse);
					foreach (Joystick j in joysticks)
						list.Add(j);
					return list;
				}
			}

			public Controller GetController(ControllerType type, int controllerId)
			{
				switch (type)
				{
					case ControllerType.Keyboard: return controllerId == 0 ? keyboard : null;
					case ControllerType.Mouse: return controllerId == 0 ? mouse : null;
					case ControllerType.Joystick:
						foreach (Joystick j in joysticks)
							if (j.id == controllerId)
								return j;
						return null;
				}
				return null;
			}

			public IList<Controller> GetControllers(ControllerType type)
			{
				List<Controller> list = new List<Controller>();
				foreach (Controller c in Controllers)
					if (c.type == type)
						list.Add(c);
				return list;
			}

			public Controller GetLastActiveController()
			{
				Controller best = null;
				int bestFrame = -1;
				foreach (Controller c in Controllers)
				{
					if (c.lastActiveFrame > bestFrame)
					{
						bestFrame = c.lastActiveFrame;
						best = c;
					}
				}
				return best;
			}

			public bool GetAnyButton()
			{
				foreach (Controller c in Controllers)
					if (c.GetAnyButton())
						return true;
				return false;
			}

			public bool GetAnyButtonDown()
			{
				foreach (Controller c in Controllers)
					if (c.GetAnyButtonDown())
						return true;
				return false;
			}

			/// <summary>Plugs a pad in (start / tests); it gets the next joystick id.</summary>
			public Joystick ConnectJoystick(string name)
			{
				Joystick j = new Joystick(nextJoystickId++, name);
				joysticks.Add(j);
				return j;
			}

			/// <summary>Unplugs a pad: it leaves every player and the list of controllers.</summary>
			public void DisconnectJoystick(Joystick joystick)
			{
				if (!joysticks.Remove(joystick))
					return;
				joystick.isConnected = false;
				foreach (Player p in players.AllPlayers)
					p.controllers.RemoveController(joystick);
			}
		}

		public class MappingHelper
		{
			readonly Data.UserData data;

			internal MappingHelper(Data.UserData data)
			{
				this.data = data;
			}

			public IEnumerable<InputAction> Actions { get { return data.actions.ToArray(); } }
			public int actionCount { get { return data.actions.Count; } }

			public InputAction GetAction(string actionName)
			{
				foreach (InputAction a in data.actions)
					if (a.name == actionName)
						return a;
				return null;
			}

			public InputAction GetAction(int actionId)
			{
				foreach (InputAction a in data.actions)
					if (a.id == actionId)
						return a;
				return null;
			}
		}
	}
}
