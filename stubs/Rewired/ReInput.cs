// Stand-in for the Rewired input package: Rewired.ReInput, the static entry point. Ready while a Rewired InputManager object lives; it then holds the players, the keyboard, the mouse and the joysticks the host connects.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public static partial class ReInput
    {
        private static bool s_isReady;
        private static readonly List<Player> s_players = new List<Player>();
        private static Player s_systemPlayer;
        private static readonly PlayerHelper s_playerHelper = new PlayerHelper();
        private static readonly ControllerHelper s_controllerHelper = new ControllerHelper();
        private static readonly MappingHelper s_mappingHelper = new MappingHelper();

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;

        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        public static bool isReady
        {
            get { return s_isReady; }
        }

        public static PlayerHelper players
        {
            get { return s_isReady ? s_playerHelper : null; }
        }

        public static ControllerHelper controllers
        {
            get { return s_isReady ? s_controllerHelper : null; }
        }

        public static MappingHelper mapping
        {
            get { return s_mappingHelper; }
        }

        internal static IEnumerable<Player> AllPlayers
        {
            get { return s_players; }
        }

        /// <summary>Creates the players (ids 0, 1, ... in order) and the system player, and becomes ready.</summary>
        internal static void Initialize(IList<string> playerNames)
        {
            Shutdown();
            for (int i = 0; i < playerNames.Count; i++)
            {
                s_players.Add(new Player());
            }
            s_systemPlayer = new Player();
            s_controllerHelper.Reset();
            s_isReady = true;
        }

        /// <summary>Ends the session: players, joysticks and event handlers are dropped; actions and categories stay.</summary>
        internal static void Shutdown()
        {
            s_isReady = false;
            s_players.Clear();
            s_systemPlayer = null;
            s_controllerHelper.Reset();
            ControllerConnectedEvent = null;
            ControllerDisconnectedEvent = null;
        }

        internal static void OnControllerUsed(Controller controller)
        {
            s_controllerHelper.m_lastActiveController = controller;
            for (int i = 0; i < s_players.Count; i++)
            {
                s_players[i].controllers.OnControllerUsed(controller);
            }
        }

        internal static void RaiseConnected(Controller controller)
        {
            Action<ControllerStatusChangedEventArgs> handler = ControllerConnectedEvent;
            if (handler != null)
            {
                handler(new ControllerStatusChangedEventArgs(controller.name, controller.id, controller.type));
            }
        }

        internal static void RaiseDisconnected(Controller controller)
        {
            Action<ControllerStatusChangedEventArgs> handler = ControllerDisconnectedEvent;
            if (handler != null)
            {
                handler(new ControllerStatusChangedEventArgs(controller.name, controller.id, controller.type));
            }
        }

        public class PlayerHelper
        {
            public IList<Player> GetPlayers(bool includeSystemPlayer)
            {
                List<Player> result = new List<Player>(s_players);
                if (includeSystemPlayer && s_systemPlayer != null)
                {
                    result.Add(s_systemPlayer);
                }
                return result;
            }
        }
    }
}
