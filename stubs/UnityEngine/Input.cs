// Stand-in for Unity's UnityEngine.Input, fed by the host through SetMouse/PressKey (engine not rebuilt; see README "Stand-ins").
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static Vector3 mouse;
        static bool held, heldLastFrame, down, up;
        static readonly HashSet<KeyCode> queued = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();

        public static bool backButtonLeavesApp { get; set; }
        public static Vector3 mousePosition => mouse;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        /// <summary>Host: mouse position and button 0; Down/Up come from held vs the previous frame.</summary>
        public static void SetMouse(Vector3 position, bool isHeld)
        {
            mouse = position;
            held = isHeld;
        }

        /// <summary>Host: the key reads as pressed (GetKeyDown) during the next frame.</summary>
        public static void PressKey(KeyCode key) => queued.Add(key);

        internal static void BeginFrame()
        {
            down = held && !heldLastFrame;
            up = !held && heldLastFrame;
            heldLastFrame = held;
            keysDown.Clear();
            keysDown.UnionWith(queued);
            queued.Clear();
        }
    }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }
}
