// Stand-in for the Unity engine: renderers, camera, screen, resources and screenshots. Nothing is drawn:
// the renderer is not rebuilt, and a screenshot is a blank placeholder PNG.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Font : Object
    {
    }

    public enum TextAnchor
    {
        MiddleLeft
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public int sortingOrder;
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
    }

    /// <summary>
    /// Keeps the line's points; a larger positionCount keeps the old points.
    /// </summary>
    public class LineRenderer : Component
    {
        private readonly List<Vector3> positions = new List<Vector3>();

        public int positionCount
        {
            get { return positions.Count; }
            set
            {
                if (value < positions.Count)
                {
                    positions.RemoveRange(value, positions.Count - value);
                }
                positions.AddRange(new Vector3[value - positions.Count]);
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return positions[index];
        }

        public void SetPositions(Vector3[] newPositions)
        {
            for (int i = 0; i < newPositions.Length && i < positions.Count; i++)
            {
                positions[i] = newPositions[i];
            }
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// The camera on the object named Main Camera.
        /// </summary>
        public static Camera main
        {
            // Unity returns the first enabled camera tagged MainCamera; this stub ignores tags and
            // enabled state and matches only the object's name, so a camera on a differently named
            // object is not found.
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.name == "Main Camera"); }
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        /// <summary>
        /// A plain orthographic mapping: the camera's view, orthographicSize high, fills the screen.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = position - transform.position;
            return new Vector3(
                Screen.width / 2f + offset.x / (orthographicSize * aspect) * Screen.width / 2f,
                Screen.height / 2f + offset.y / orthographicSize * Screen.height / 2f,
                offset.z);
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;

        public override string ToString()
        {
            return $"{width} x {height}";
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;

        public static int height { get; private set; } = 1080;

        public static bool fullScreen { get; private set; }

        /// <summary>
        /// The display's resolution.
        /// </summary>
        public static Resolution currentResolution
        {
            // Fixed here at 1920 x 1080 whatever SetResolution has set, while Unity reports the
            // display's current resolution.
            get { return new Resolution { width = 1920, height = 1080 }; }
        }

        /// <summary>
        /// The change takes effect at once here, so width, height and fullScreen read back the new
        /// values on the same frame; Unity applies a resolution switch only when the current frame
        /// ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class ScreenCapture
    {
        private static readonly byte[] blankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

        /// <summary>
        /// Writes a blank placeholder PNG at the path; a relative path is under the working folder.
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize = 1)
        {
            // superSize is ignored and the file is written at once, while Unity captures at the
            // end of the frame and scales the image by superSize.
            File.WriteAllBytes(filename, blankPng);
        }
    }

    public static class Resources
    {
        /// <summary>
        /// The asset where path.png exists under the game's Resources folder, copied beside the build; else null.
        /// </summary>
        public static T Load<T>(string path) where T : Object, new()
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            return File.Exists(file) ? new T { name = Path.GetFileName(path) } : null;
        }

        public static T GetBuiltinResource<T>(string path) where T : Object, new()
        {
            return new T { name = path };
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize;
        public TextAnchor alignment;
        public Color color;
        public Font font;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class CanvasScaler : Behaviour
    {
    }

    public class GraphicRaycaster : Behaviour
    {
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent<T0>
    {
        private readonly List<Action<T0>> listeners = new List<Action<T0>>();

        public void AddListener(Action<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Action<T0> listener in listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerEnter,
        PointerExit
    }

    public class BaseEventData
    {
    }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : Events.UnityEvent<BaseEventData>
        {
        }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public void OnPointerEnter(BaseEventData eventData)
        {
            Execute(EventTriggerType.PointerEnter, eventData);
        }

        public void OnPointerExit(BaseEventData eventData)
        {
            Execute(EventTriggerType.PointerExit, eventData);
        }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.Where(t => t.eventID == id).ToArray())
            {
                entry.callback.Invoke(eventData);
            }
        }
    }
}
