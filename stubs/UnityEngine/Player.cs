// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): time, the application and
// its saved prefs, resources, scenes, camera, renderers, audio and UI. Nothing is drawn or heard: no art ships, and an
// AudioClip is a blank placeholder of length 0.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		internal static double time_, fixedTime_, unscaledTime_;
		public static float time { get { return (float)time_; } }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1f;
	}

	public enum RuntimePlatform { WindowsPlayer = 2, IPhonePlayer = 8, Android = 11 }
	public enum SystemLanguage { English = 10, Korean = 23 }

	// The game ships for Android and iOS; the host and each test set persistentDataPath.
	public static class Application
	{
		public static int targetFrameRate = -1;
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isMobilePlatform { get { return true; } }
		public static string persistentDataPath { get; set; }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
		public static void Quit()
		{
			Engine.Broadcast("OnApplicationQuit");
			Engine.Quit = true;
		}
	}

	public static class QualitySettings
	{
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	// Kept in a file in persistentDataPath, as the game's own data file.
	public static class PlayerPrefs
	{
		static string File_ { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static Dictionary<string, string> Read()
		{
			return File.Exists(File_) ? File.ReadAllLines(File_).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
		}
		public static bool HasKey(string key) { return Read().ContainsKey(key); }
		public static void SetInt(string key, int value)
		{
			Dictionary<string, string> prefs = Read();
			prefs[key] = value.ToString();
			File.WriteAllLines(File_, prefs.Select(p => p.Key + "=" + p.Value));
		}
	}

	public class TextAsset : Object { public string text; }

	// Prefabs that the host registered; text read from the Resources folder beside the program; blank audio clips.
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets_ = new Dictionary<string, Object>();

		public static void Register(string path, GameObject prefab)
		{
			Engine.MarkAsset(prefab);
			assets_[path] = prefab;
		}
		public static Object Load(string path) { return Load<Object>(path); }
		public static T Load<T>(string path) where T : Object
		{
			if (assets_.TryGetValue(path, out Object asset)) return asset as T;
			// Any AudioClip path gives a new clip of length 0, even a path with no asset, where
			// Unity returns null.
			if (typeof(T) == typeof(AudioClip)) return new AudioClip { name = Path.GetFileName(path) } as T;
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			return file == null ? null : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) } as T;
		}
	}

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get { return Engine.Active<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); }
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			// The camera's rotation and lens are ignored, unlike Unity: a camera at the origin
			// maps (3, 0, 4) to (670, 400, 5), that is x and z at 10 pixels a unit from the screen
			// centre and z as the straight distance.
			Vector3 d = position - transform.position;
			return new Vector3(Screen.width / 2 + d.x * 10, Screen.height / 2 + d.z * 10, d.magnitude);
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> floats_ = new Dictionary<string, float>();
		public Color color = Color.white;
		public float GetFloat(string property) { return floats_.TryGetValue(property, out float v) ? v : 0; }
		public void SetFloat(string property, float value) { floats_[property] = value; }
		internal override Object Clone()
		{
			var copy = new Material { name = name, color = color };
			foreach (KeyValuePair<string, float> p in floats_) copy.floats_[p.Key] = p.Value;
			return copy;
		}
	}

	public class MeshRenderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial = new Material();
		/// <summary>
		/// Unlike Unity, which gives a renderer its own copy of the material when material is first
		/// read, this returns the shared one.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
	}

	public class ParticleSystem : Component { public void Play() { } }
	public class Animator : Behaviour { public void SetTrigger(string name) { } }
	public class Sprite : Object { }
	public class AudioClip : Object { public float length; }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		bool playing_;
		double start_;
		/// <summary>
		/// An unlooped clip of length 0 reads as not playing right after Play, while Unity reports
		/// a clip playing until it ends.
		/// </summary>
		public bool isPlaying { get { return playing_ && clip != null && (loop || Time.unscaledTime_ - start_ < clip.length); } }
		public void Play()
		{
			playing_ = true;
			start_ = Time.unscaledTime_;
		}
		public void Stop() { playing_ = false; }
	}

	public class CanvasGroup : Component
	{
		[SerializeField] float alpha_ = 1f;
		public float alpha { get { return alpha_; } set { alpha_ = Mathf.Clamp01(value); } }
	}

	public class AsyncOperation { }

	namespace SocialPlatforms { public interface ILocalUser { } }
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Image : Graphic
	{
		[SerializeField] float fillAmount_ = 1f;
		public Sprite sprite;
		public float fillAmount { get { return fillAmount_; } set { fillAmount_ = Mathf.Clamp01(value); } }
	}

	public class Text : Graphic
	{
		public string text = "";
		public float preferredWidth { get { return text.Length * 20f; } }
	}

	public class Button : Behaviour { public bool interactable = true; }
}

namespace UnityEngine.SceneManagement
{
	// The scene loads at the end of the frame.
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Engine.nextScene_ = sceneName; }
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			LoadScene(sceneName);
			return new AsyncOperation();
		}
	}
}
