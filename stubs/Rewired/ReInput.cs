// Stand-in for Rewired (Rewired.ReInput, Player, InputManager): the game's input actions, fed by the host:
// ReInput.HostButton presses an action for one frame, ReInput.HostAxis holds an axis value.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        internal static HashSet<string> Down = new HashSet<string>(), Up = new HashSet<string>();
        internal static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        // One-frame states: a press is "down" for the next frame, "up" the frame after.
        static ReInput() { Engine.EndOfFrame += () => { Up = Down; Down = new HashSet<string>(); }; }

        public static PlayerHelper players { get; } = new PlayerHelper();

        public static void HostButton(string action) => Down.Add(action);

        public static void HostAxis(string action, float value) => Axes[action] = value;

        public sealed class PlayerHelper
        {
            readonly Player player = new Player();

            // Every player id reads the one set of actions the host feeds.
            public Player GetPlayer(int playerId) => player;
        }
    }

    public sealed class Player
    {
        public float GetAxis(string actionName) => ReInput.Axes.TryGetValue(actionName, out float v) ? v : 0;

        public bool GetButtonDown(string actionName) => ReInput.Down.Contains(actionName);

        public bool GetButtonUp(string actionName) => ReInput.Up.Contains(actionName);
    }

    // The scene component that sets Rewired up; nothing to do here.
    public class InputManager : MonoBehaviour { }
}
