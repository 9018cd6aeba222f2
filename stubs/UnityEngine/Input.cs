// Stand-in for the Unity engine: input set by the host, the cursor, the screen and a plain camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { None, Escape, Space, Return, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    public enum CursorLockMode { None, Locked, Confined }

    public enum CursorMode { Auto, ForceSoftware }

    /// <summary>Set by the host; nothing reads a real device. Down and Up hold for one frame.</summary>
    public static class Input
    {
        private const float MouseAxisPerPixel = 0.1f;
        private static Vector3 lastFrameMouse = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        private static bool pendingDown, pendingUp, down, up, held;
        private static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        private static float mouseX, mouseY;

        public static Vector3 mousePosition { get; private set; } = lastFrameMouse;

        public static void MoveMouse(float x, float y) => mousePosition = new Vector3(x, y, 0);
        public static void PressMouse() => pendingDown = true;
        public static void ReleaseMouse() => pendingUp = true;
        public static void PressKey(KeyCode key) => pendingKeys.Add(key);

        internal static void BeginFrame()
        {
            mouseX = (mousePosition.x - lastFrameMouse.x) * MouseAxisPerPixel;
            mouseY = (mousePosition.y - lastFrameMouse.y) * MouseAxisPerPixel;
            lastFrameMouse = mousePosition;
            down = pendingDown;
            up = pendingUp;
            held = (held || down) && !up;
            keys.UnionWith(pendingKeys);
            pendingDown = pendingUp = false;
            pendingKeys.Clear();
        }

        internal static void EndFrame() => keys.Clear();

        internal static void Reset()
        {
            MoveMouse(Screen.width / 2f, Screen.height / 2f);
            lastFrameMouse = mousePosition;
            pendingDown = pendingUp = held = false;
            pendingKeys.Clear();
        }

        /// <summary>
        /// Only button 0 is tracked, so the right and middle buttons always read false here, unlike
        /// Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetMouseButton(int button) => button == 0 && (held || down);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
        /// <summary>
        /// Any other axis name gives 0 in this stub, whereas Unity throws an ArgumentException for
        /// an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axis) => axis == "Mouse X" ? mouseX : axis == "Mouse Y" ? mouseY : 0;
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
        /// <summary>The texture last given to SetCursor.</summary>
        public static Texture2D current;

        /// <summary>
        /// The hotspot and mode are ignored and only the texture is kept, unlike Unity, which uses
        /// both.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) => current = texture;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1280 by 720 in this stub; Unity reports the size of the actual window.
        /// </summary>
        public const int width = 1280, height = 720;
    }

    /// <summary>A perspective camera over the fixed screen.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main =>
            Engine.Live().Where(g => g.CompareTag("MainCamera")).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);

        private float HalfHeight => MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);

        public Ray ScreenPointToRay(Vector3 p)
        {
            float h = HalfHeight, w = h * Screen.width / Screen.height;
            Vector3 dir = transform.forward + transform.right * ((p.x / Screen.width * 2 - 1) * w) + transform.up * ((p.y / Screen.height * 2 - 1) * h);
            return new Ray(transform.position, dir);
        }

        /// <summary>Pixels; z is the depth in front of the camera, negative behind it.</summary>
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float h = HalfHeight, w = h * Screen.width / Screen.height;
            return new Vector3((v.x / (v.z * w) + 1) / 2 * Screen.width, (v.y / (v.z * h) + 1) / 2 * Screen.height, v.z);
        }
    }
}
