// Stand-in for the Unity engine, which cannot run here: only the members that src/ calls, with Unity's
// names and shapes, and the player loop that runs a scene from typed commands and prints each screen as text.
// Drawing is the renderer's part and draws nothing; there is no sound device, so playing a clip prints it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {

	public enum EventType { mouseUp, keyDown, repaint }
	public enum KeyCode { None, F10 }
	public enum TextAnchor { MiddleLeft, MiddleCenter, MiddleRight }
	public enum IMECompositionMode { Auto, On, Off }
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXDashboardPlayer, WindowsWebPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Color32 {
		public byte r, g, b, a;
		public Color32 (byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static implicit operator Color (Color32 c) { return new Color (c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
	}

	public class Object {
		/// <summary>
		/// Only a component is removed, and at once; Unity also destroys other objects such as a
		/// GameObject, after the current update loop.
		/// </summary>
		public static void Destroy (Object obj) {
			Component component = obj as Component;
			if (component != null) {
				component.gameObject.components.Remove (component);
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
	}

	public class MonoBehaviour : Component {
		public void StartCoroutine (IEnumerator routine) { Player.Step (routine); }
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component> ();

		public T AddComponent<T> () where T : Component, new () { return (T)Attach (new T ()); }
		public Component AddComponent (string className) { return Attach ((Component)Activator.CreateInstance (Type.GetType ("UnityEngine." + className))); }
		public T GetComponent<T> () { return components.OfType<T> ().FirstOrDefault (); }

		Component Attach (Component component) {
			component.gameObject = this;
			components.Add (component);
			return component;
		}
	}

	public class Texture : Object {
	}

	public class Texture2D : Texture {
		internal Color[] pixels;
		public Texture2D (int width, int height) { pixels = new Color [width * height]; }
		public void SetPixels (Color[] colors) { colors.CopyTo (pixels, 0); }
		/// <summary>
		/// Does nothing here; Unity uploads the set pixels to the graphics card.
		/// </summary>
		public void Apply () { }
	}

	public class AudioClip : Object {
		internal string path;
		public float length { get; internal set; }
	}

	public class AudioSource : Component {
		public AudioClip clip;
		public void Play () { Console.WriteLine ("Play: " + clip.path); }
	}

	public static class Resources {
		public static Object Load (string path) {
			string file = Path.Combine (AppContext.BaseDirectory, "Resources", path + ".wav");
			if (!File.Exists (file)) {
				return null;
			}
			byte[] wav = File.ReadAllBytes (file);
			int chunk = 12;
			while (Encoding.ASCII.GetString (wav, chunk, 4) != "data") {
				chunk += 8 + BitConverter.ToInt32 (wav, chunk + 4);
			}
			return new AudioClip { path = path, length = BitConverter.ToInt32 (wav, chunk + 4) / (float)BitConverter.ToInt32 (wav, 28) };
		}
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class WWWForm {
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>> ();
		public void AddField (string fieldName, string value) { fields.Add (new KeyValuePair<string, string> (fieldName, value)); }
	}

	public class WWW {
		static HttpClient client = new HttpClient ();
		internal Task request;
		public string text { get; private set; } = String.Empty;
		public string error { get; private set; }

		public WWW (string url, WWWForm form) {
			request = Task.Run (async () => {
				try {
					HttpResponseMessage response = await client.PostAsync (url, new FormUrlEncodedContent (form.fields));
					text = await response.Content.ReadAsStringAsync ();
					if (!response.IsSuccessStatusCode) {
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				} catch (Exception e) {
					error = e.Message;
				}
			});
		}
	}

	public static class Screen {
		/// <summary>
		/// Fixed at 1024 by 768 here, unlike Unity, which gives the real window size, so
		/// pubvar.AdjScale always gets a scale of 1 and a deltaW of 0.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	public static class Input {
		public static IMECompositionMode imeCompositionMode { get; set; }
	}

	public static class Application {
		internal static bool quitCancelled;
		public static bool runInBackground { get; set; }
		/// <summary>
		/// Always LinuxPlayer here; Unity reports the platform it is running on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static void CancelQuit () { quitCancelled = true; }
		/// <summary>
		/// Only prints the address; Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL (string url) { Console.WriteLine ("OpenURL: " + url); }
		/// <summary>
		/// Only prints the name; Unity loads that scene.
		/// </summary>
		public static void LoadLevel (string name) { Console.WriteLine ("LoadLevel: " + name); }
	}

	public static class PlayerPrefs {
		static string file = Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.LocalApplicationData), "unity3d", "PlayerPrefs");

		static Dictionary<string, string> Load () {
			if (!File.Exists (file)) {
				return new Dictionary<string, string> ();
			}
			return File.ReadAllLines (file).Select (line => line.Split ('\t', 2)).ToDictionary (pair => pair [0], pair => pair [1]);
		}

		static void Change (Action<Dictionary<string, string>> change) {
			Dictionary<string, string> prefs = Load ();
			change (prefs);
			Directory.CreateDirectory (Path.GetDirectoryName (file));
			File.WriteAllLines (file, prefs.Select (pair => pair.Key + "\t" + pair.Value));
		}

		public static string GetString (string key) {
			string value;
			return Load ().TryGetValue (key, out value) ? value : "";
		}

		/// <summary>
		/// Each change rewrites the file at once; Unity keeps changes in memory until
		/// PlayerPrefs.Save is called or the application quits.
		/// </summary>
		public static void SetString (string key, string value) { Change (prefs => prefs [key] = value); }
		public static void SetInt (string key, int value) { SetString (key, value.ToString ()); }
		public static void DeleteKey (string key) { Change (prefs => prefs.Remove (key)); }
	}

	public class GUIStyleState {
		public Texture2D background;
		public Color textColor;

		internal GUIStyleState Copy () { return (GUIStyleState)MemberwiseClone (); }
	}

	public class GUIStyle {
		public GUIStyleState normal = new GUIStyleState (), hover = new GUIStyleState (), active = new GUIStyleState ();
		public int fontSize;
		public TextAnchor alignment;
		public bool wordWrap;
		public Vector2 contentOffset;

		public GUIStyle () { }

		public GUIStyle (GUIStyle other) {
			normal = other.normal.Copy ();
			hover = other.hover.Copy ();
			active = other.active.Copy ();
			fontSize = other.fontSize;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			contentOffset = other.contentOffset;
		}
	}

	public class GUISkin : Object {
		public GUIStyle textField = new GUIStyle (), button = new GUIStyle ();
		public GUIStyle[] customStyles;
	}

	public class Event {
		public static Event current { get; internal set; }
		public EventType type;
		public KeyCode keyCode;
	}

	public static class GUIUtility {
		/// <summary>
		/// Empty here, so nothing is scaled; Unity multiplies GUI.matrix by this scale around the
		/// pivot.
		/// </summary>
		public static void ScaleAroundPivot (Vector2 scale, Vector2 pivotPoint) { }
	}

	public static class GUI {
		internal static int fields, typedField;
		internal static string typedText, clicked;

		public static GUISkin skin { get; set; }

		public static void DrawTexture (Rect position, Texture image) { }

		public static void Label (Rect position, string text, GUIStyle style) { Draw ("label: " + text.Replace ("\n", " / ")); }

		public static string TextField (Rect position, string text, GUIStyle style) { return Field (text, '\0', Int32.MaxValue); }

		public static string PasswordField (Rect position, string password, char maskChar, int maxLength, GUIStyle style) {
			return Field (password, maskChar, maxLength);
		}

		public static bool Button (Rect position, string text, GUIStyle style) {
			Draw ("button: " + text);
			// A click is matched by button text, not position, so every button with that label
			// reports it; Unity checks the pointer against the button's rect.
			return Event.current.type == EventType.mouseUp && text == clicked;
		}

		static string Field (string text, char maskChar, int maxLength) {
			int field = fields++;
			if (Event.current.type == EventType.keyDown && field == typedField) {
				text = typedText.Length > maxLength ? typedText.Substring (0, maxLength) : typedText;
			}
			Draw ("field " + field + ": " + (maskChar == '\0' ? text : new string (maskChar, text.Length)));
			return text;
		}

		static void Draw (string item) {
			if (Event.current.type == EventType.repaint) {
				Console.WriteLine (item);
			}
		}
	}

	public static class Player {
		static List<IEnumerator> routines = new List<IEnumerator> ();
		static List<MonoBehaviour> behaviours;

		public static void Run (params GameObject[] scene) {
			behaviours = scene.SelectMany (obj => obj.components.OfType<MonoBehaviour> ()).ToList ();
			Send ("Awake");
			Send ("Start");
			Pass (new Event { type = EventType.repaint });
			string line;
			while ((line = Console.ReadLine ()) != null) {
				string[] words = line.Split (' ', 2);
				string arg = words.Length > 1 ? words [1] : "";
				Event e = new Event ();
				GUI.typedField = -1;
				GUI.clicked = null;
				switch (words [0]) {
				case "type":
					string[] typed = arg.Split (' ', 2);
					GUI.typedField = Int32.Parse (typed [0]);
					GUI.typedText = typed.Length > 1 ? typed [1] : "";
					e.type = EventType.keyDown;
					break;
				case "click":
					GUI.clicked = arg;
					e.type = EventType.mouseUp;
					break;
				case "key":
					e.type = EventType.keyDown;
					e.keyCode = (KeyCode)Enum.Parse (typeof (KeyCode), arg);
					break;
				case "quit":
					Application.quitCancelled = false;
					Send ("OnApplicationQuit");
					if (!Application.quitCancelled) {
						return;
					}
					Console.WriteLine ("Quit cancelled");
					continue;
				default:
					Console.WriteLine ("Unknown command: " + line);
					continue;
				}
				Pass (e);
				while (routines.Count > 0) {
					IEnumerator routine = routines [0];
					routines.RemoveAt (0);
					if (routine.Current is WWW) {
						((WWW)routine.Current).request.Wait ();
					} else if (routine.Current is WaitForSeconds) {
						Thread.Sleep ((int)(((WaitForSeconds)routine.Current).seconds * 1000));
					}
					Step (routine);
				}
				Pass (new Event { type = EventType.repaint });
			}
		}

		internal static void Step (IEnumerator routine) {
			try {
				if (routine.MoveNext ()) {
					routines.Add (routine);
				}
			} catch (Exception e) {
				Console.Error.WriteLine (e);
			}
		}

		static void Pass (Event e) {
			Event.current = e;
			GUI.fields = 0;
			Send ("OnGUI");
			if (e.type == EventType.repaint) {
				Console.WriteLine ();
			}
		}

		static void Send (string message) {
			foreach (MonoBehaviour behaviour in behaviours) {
				MethodInfo method = behaviour.GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				try {
					if (method != null) {
						method.Invoke (behaviour, null);
					}
				} catch (TargetInvocationException e) {
					Console.Error.WriteLine (e.InnerException);
				}
			}
		}
	}
}
