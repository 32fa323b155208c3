// Stand-in for the Unity player's host side, input, screen, immediate-mode GUI and file downloads.
// Host is what the example and the tests use to play the Unity player and its web page:
// step frames, register scenes and bundle assets, set input, click, type and read the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        public class Drawn
        {
            public string kind, texture, text;
            public Vector2 center;
        }

        static readonly Dictionary<string, Object> sBundleAssets = new Dictionary<string, Object>();
        public static Action<string, LogType> Log;
        public static Action<string, object[]> Page;
        public static IReadOnlyList<Drawn> Screen { get { return GUI.sLastPass; } }

        // A new world: no objects, scenes, assets, input or callbacks; time back at zero.
        public static void Reset()
        {
            Engine.Reset();
            sBundleAssets.Clear();
            Time.Reset(); Application.Reset(); Input.Reset(); GUI.Reset(); UnityEngine.Screen.Reset();
            AudioListener.volume = 1; AudioListener.pause = false;
            Log = null; Page = null;
        }

        public static void RegisterScene(string name, Action build) { Engine.sScenes[name] = build; }
        public static void RegisterBundleAsset(string fileName, Object mainAsset) { sBundleAssets[fileName] = mainAsset; }
        internal static Object BundleAsset(string fileName)
        {
            sBundleAssets.TryGetValue(fileName, out var asset);
            return asset;
        }

        // Builds assets (prefabs, scriptable objects): kept outside the scene, no frame messages.
        public static void Assets(Action build) { Engine.Build(build, true); }
        // Builds scene objects; their Awake/OnEnable come once the whole build is done, as in a scene load.
        public static void Build(Action build) { Engine.Build(build, false); }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; ++i) Engine.Frame(1f / 60f);
        }

        public static void SetAxis(string name, float value) { Input.sAxes[name] = value; }
        public static void SetButton(string name, bool down)
        {
            if (down && !Input.GetButton(name)) Input.sButtonsDown.Add(name);
            if (down) Input.sButtons.Add(name); else Input.sButtons.Remove(name);
        }
        public static void PressKey(KeyCode key) { Input.sKeysDown.Add(key); }
        public static void Type(string text) { GUI.sTyped += text; }

        // Moves the mouse onto the button or text last drawn under that id and clicks it in the next GUI pass.
        public static bool Click(string id)
        {
            var target = GUI.sLastPass.LastOrDefault(d => d.texture == id || (d.kind == "Button" && d.text == id));
            if (target == null) return false;
            Input.mousePosition = new Vector3(target.center.x, UnityEngine.Screen.height - target.center.y, 0);
            GUI.sClickPending = true;
            return true;
        }
    }

    public enum KeyCode { None, Escape, P }

    public static class Input
    {
        internal static Dictionary<string, float> sAxes = new Dictionary<string, float>();
        internal static HashSet<string> sButtons = new HashSet<string>(), sButtonsDown = new HashSet<string>();
        internal static HashSet<KeyCode> sKeysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        /// <summary>
        /// An axis or button that was never set reads as 0 or false here, unlike Unity, which
        /// throws an ArgumentException for a name not set up in its input manager.
        /// </summary>
        public static float GetAxisRaw(string name) { return sAxes.TryGetValue(name, out var v) ? v : 0; }
        public static bool GetButton(string name) { return sButtons.Contains(name); }
        public static bool GetButtonDown(string name) { return sButtonsDown.Contains(name); }
        public static bool GetKeyDown(KeyCode key) { return sKeysDown.Contains(key); }

        internal static void EndFrame() { sButtonsDown.Clear(); sKeysDown.Clear(); }
        internal static void Reset() { sAxes.Clear(); sButtons.Clear(); EndFrame(); mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        public static int width = 750, height = 500;
        static bool sFullScreen;
        public static bool fullScreen
        {
            get { return sFullScreen; }
            set { if (!value) { width = 750; height = 500; } sFullScreen = value; }
        }
        /// <summary>
        /// The new size applies at once here; Unity applies a resolution change when the current
        /// frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; sFullScreen = full; }
        internal static void Reset() { fullScreen = false; }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [Serializable]
    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;
    }

    [Serializable]
    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState(), onNormal = new GUIStyleState();
        public Font font;
        public int fontSize;
        public bool wordWrap;
        public TextAnchor alignment;

        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
            onNormal = new GUIStyleState { textColor = other.onNormal.textColor, background = other.onNormal.background };
            font = other.font; fontSize = other.fontSize; wordWrap = other.wordWrap; alignment = other.alignment;
        }
        /// <summary>
        /// The style name is ignored and a default style returned here; Unity looks the name up in
        /// the current GUI skin.
        /// </summary>
        public static implicit operator GUIStyle(string name) { return new GUIStyle(); }
    }

    // Records what each OnGUI pass draws; a host click is answered by the button under the mouse.
    public static class GUI
    {
        internal static List<Host.Drawn> sPass = new List<Host.Drawn>(), sLastPass = new List<Host.Drawn>();
        internal static bool sClickPending;
        internal static string sTyped = "";
        static string sNextName, sFocused;

        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static Color color = Color.white;
        public static int depth;

        internal static void BeginPass() { sPass = new List<Host.Drawn>(); matrix = Matrix4x4.identity; color = Color.white; }
        internal static void EndPass() { sLastPass = sPass; sClickPending = false; }
        internal static void Reset() { sPass = new List<Host.Drawn>(); sLastPass = sPass; sClickPending = false; sTyped = ""; sFocused = sNextName = null; }

        static Host.Drawn Record(string kind, Rect r, Texture image, string text)
        {
            Vector3 c = matrix.MultiplyPoint3x4(new Vector3(r.center.x, r.center.y, 0));
            var d = new Host.Drawn { kind = kind, texture = image ? image.name : null, text = text, center = new Vector2(c.x, c.y) };
            sPass.Add(d);
            return d;
        }

        static bool Clicked(Rect r)
        {
            if (!sClickPending) return false;
            Vector3 m = matrix.inverse.MultiplyPoint3x4(new Vector3(Input.mousePosition.x, UnityEngine.Screen.height - Input.mousePosition.y, 0));
            if (!r.Contains(new Vector2(m.x, m.y))) return false;
            sClickPending = false;
            return true;
        }

        public static bool Button(Rect r, Texture image, GUIStyle style) { Record("Button", r, image, null); return Clicked(r); }
        public static bool Button(Rect r, string text, GUIStyle style) { Record("Button", r, null, text); return Clicked(r); }
        public static void DrawTexture(Rect r, Texture image) { Record("Texture", r, image, null); }
        public static void Label(Rect r, string text, GUIStyle style) { Record("Label", r, null, text); }
        public static void SetNextControlName(string name) { sNextName = name; }
        public static void FocusControl(string name) { sFocused = name; }

        public static string TextArea(Rect r, string text, int maxLength, GUIStyle style)
        {
            if (sNextName != null && sNextName == sFocused && sTyped.Length > 0)
            {
                text += sTyped;
                sTyped = "";
                if (text.Length > maxLength) text = text.Substring(0, maxLength);
            }
            sNextName = null;
            Record("TextArea", r, null, text);
            return text;
        }
    }

    public sealed class AssetBundle : Object
    {
        public Object mainAsset { get; internal set; }
        /// <summary>
        /// Does nothing here; Unity unloads the bundle's data and, when asked, the objects loaded
        /// from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    // Downloads from file:// URLs and plain paths; done on the next frame.
    public sealed class WWW
    {
        readonly int mDoneFrame;
        readonly string mPath;
        AssetBundle mBundle;

        public byte[] bytes { get; private set; }
        public string error { get; }
        public bool isDone { get { return Time.frameCount >= mDoneFrame; } }
        public string data { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }

        public WWW(string url)
        {
            mDoneFrame = Time.frameCount + 1;
            mPath = url.StartsWith("file://") ? url.Substring(7) : url;
            if (url.Contains("://") && !url.StartsWith("file://")) { error = "Unsupported URL: " + url; return; }
            mPath = Path.GetFullPath(mPath);
            if (File.Exists(mPath)) bytes = File.ReadAllBytes(mPath);
            else error = "Couldn't open file " + mPath;
        }

        public void Dispose() { bytes = null; }

        public AssetBundle assetBundle
        {
            get
            {
                if (mBundle == null && error == null)
                    mBundle = new AssetBundle { name = Path.GetFileName(mPath), mainAsset = Host.BundleAsset(Path.GetFileName(mPath)) };
                return mBundle;
            }
        }
    }
}
