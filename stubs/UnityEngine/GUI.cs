// Stand-in for the Unity engine's immediate-mode GUI: OnGUI runs once for each event of a frame
// (layout, a mouse release, repaint); the repaint pass's drawing (images, labels, buttons with
// their rects, texts, textures and alpha) is the screen, and a button reports a mouse release
// inside its rect in the mouse-up pass. Also the styles and textures.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum EventType { MouseUp, Repaint, Layout }

    /// <summary>The event that the current OnGUI pass handles.</summary>
    public class Event
    {
        public EventType type = EventType.Repaint;
        public static Event current = new Event();
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Font : Object { }
    public class GUISkin : Object { }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public Font font;
        public TextAnchor alignment;
        public Vector2 contentOffset;
        public bool wordWrap, stretchWidth, stretchHeight;
        public RectOffset margin = new RectOffset();

        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
            fontSize = other.fontSize; font = other.font; alignment = other.alignment; contentOffset = other.contentOffset;
            wordWrap = other.wordWrap; stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
            margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
        }
    }

    /// <summary>Stand-in only: one thing an OnGUI pass drew.</summary>
    public class GUIDrawn
    {
        public string kind, text, texture;
        public Rect rect;
        public float alpha;
        public override string ToString()
        {
            return kind + " " + rect + (texture != null ? " [" + texture + "]" : "") + (text != null ? " \"" + text + "\"" : "")
                + (alpha < 1 ? string.Format(" alpha {0:0.##}", alpha) : "");
        }
    }

    public static class GUI
    {
        public static Color color = Color.white;
        private static List<GUIDrawn> pass = new List<GUIDrawn>();
        private static Stack<Rect> groups = new Stack<Rect>();
        /// <summary>Stand-in only: what the last OnGUI pass drew.</summary>
        public static List<GUIDrawn> screen = new List<GUIDrawn>();

        public static void DrawTexture(Rect position, Texture image) { Record("image", position, null, image); }
        public static void Label(Rect position, string text, GUIStyle style) { Record("label", position, text, style.normal.background); }
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Rect r = Record("button", position, text, style.normal.background);
            return Event.current.type == EventType.MouseUp && Input.GetMouseButtonUp(0) && r.width > 0 && r.height > 0
                && r.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
        }

        public static void BeginGroup(Rect position) { groups.Push(Clip(position)); }
        public static void EndGroup() { groups.Pop(); }

        /// <summary>Offsets the rect by the open groups and clips it to the innermost.</summary>
        private static Rect Clip(Rect r)
        {
            if (groups.Count == 0) return r;
            Rect g = groups.Peek();
            float x = Mathf.Max(g.x, g.x + r.x), y = Mathf.Max(g.y, g.y + r.y);
            float xMax = Mathf.Min(g.x + g.width, g.x + r.x + r.width), yMax = Mathf.Min(g.y + g.height, g.y + r.y + r.height);
            return new Rect(x, y, Mathf.Max(0, xMax - x), Mathf.Max(0, yMax - y));
        }

        private static Rect Record(string kind, Rect position, string text, Texture image)
        {
            Rect r = Clip(position);
            pass.Add(new GUIDrawn { kind = kind, rect = r, text = text, texture = image ? image.name : null, alpha = color.a });
            return r;
        }

        internal static void BeginPass() { pass = new List<GUIDrawn>(); groups.Clear(); color = Color.white; }
        internal static void EndPass() { screen = pass; }
        internal static void Reset() { BeginPass(); EndPass(); }
    }
}
namespace UnityEngine.UI { }
