// Stands in for the Rewired input SDK: touches set by the host, no mouse, one player whose custom "Touch" controller
// turns element states into action events through the game's input map.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public enum UpdateLoopType { Update }

    public enum InputActionEventType { ButtonJustPressed, ButtonJustReleased }

    public struct InputActionEventData
    {
    }

    public static class ReInput
    {
        /// <summary>The game's input map, from its settings: which controller element drives which action.</summary>
        internal static readonly Dictionary<string, string> ActionOfElement = Resources.ProjectSettings("input");

        public static bool isReady => true;
        public static PlayerHelper players { get; private set; } = new PlayerHelper();
        public static TouchHelper touch { get; private set; } = new TouchHelper();
        public static ControllerHelper controllers { get; private set; } = new ControllerHelper();

        static ReInput()
        {
            EngineLoop.OnBeforeUpdate += update;
            // A new game starts with no delegates, touches or buttons of the last one.
            EngineLoop.OnReset += () => { players = new PlayerHelper(); touch = new TouchHelper(); controllers = new ControllerHelper(); };
        }

        private static void update()
        {
            players.player.Update();
        }

        public class PlayerHelper
        {
            internal readonly Player player = new Player();

            public Player GetPlayer(int playerId) => player;
        }

        public class TouchHelper
        {
            private Touch[] touches = new Touch[0];

            public int touchCount => touches.Length;

            public Touch GetTouch(int index) => touches[index];

            /// <summary>Host side: the touches on the screen from now on.</summary>
            public void SetTouches(params Touch[] touches) => this.touches = touches;
        }

        public class ControllerHelper
        {
            public Mouse Mouse { get; } = new Mouse();
        }
    }

    // No mouse on a phone: no button is ever down.
    public class Mouse
    {
        public Vector2 screenPosition { get; set; }

        public bool GetButton(int button) => false;
        public bool GetButtonDown(int button) => false;
        public bool GetButtonUp(int button) => false;
    }

    public class CustomController
    {
        internal readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();

        public void SetButtonValue(string name, bool value) => buttons[name] = value;
    }

    public class Player
    {
        private readonly List<(Action<InputActionEventData> callback, InputActionEventType type, string action)> delegates = new List<(Action<InputActionEventData>, InputActionEventType, string)>();
        private HashSet<string> held = new HashSet<string>();

        public ControllerHelper controllers { get; } = new ControllerHelper();

        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType, string actionName)
        {
            delegates.Add((callback, eventType, actionName));
        }

        public bool GetButton(string actionName) => held.Contains(actionName);

        /// <summary>Once a frame: works out which actions are held and raises the press and release events.</summary>
        internal void Update()
        {
            HashSet<string> last = held;
            held = new HashSet<string>();
            foreach (KeyValuePair<string, bool> b in controllers.touch.buttons)
            {
                if (b.Value && ReInput.ActionOfElement.TryGetValue(b.Key, out string action)) { held.Add(action); }
            }
            foreach (var d in delegates)
            {
                bool isHeld = held.Contains(d.action), wasHeld = last.Contains(d.action);
                if ((d.type == InputActionEventType.ButtonJustPressed && isHeld && !wasHeld) ||
                    (d.type == InputActionEventType.ButtonJustReleased && !isHeld && wasHeld))
                {
                    d.callback(new InputActionEventData());
                }
            }
        }

        public class ControllerHelper
        {
            internal readonly CustomController touch = new CustomController();

            public T GetControllerWithTag<T>(string tag) where T : class => touch as T;
        }
    }
}
