// Stand-in for the Unity player: it builds the scenes Logo, LobbyHome and InGame and the prefabs as blank placeholders
// wired to the scripts, runs the frames at 60 a second, and reads typed commands from standard input, one a line:
// wait S | click OBJECT METHOD [ARG] | touch X Y [X Y] | key NAME | show. Saved data go to save/ in the current directory.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Application.Quit is called here only when input ran out before the scripts set Engine.Quit.
/// </summary>
public static class Program
{
	public static void Main()
	{
		Player.Boot(Path.Combine(Directory.GetCurrentDirectory(), "save"));
		string line;
		while (!Engine.Quit && (line = Console.ReadLine()) != null) Player.Command(line);
		if (!Engine.Quit) Application.Quit();
	}
}

public static class Player
{
	/// <summary>
	/// Seconds per frame. wait S runs round(S × 60) frames, so wait 1.5 is 90 frames and wait 0.005
	/// runs none.
	/// </summary>
	const float frame_ = 1 / 60f;
	// Character.InitActor puts the car here, heading -30 degrees.
	static readonly Vector3 start_ = new Vector3(187, 0, -70);
	/// <summary>
	/// Heading -30 degrees about Y, about (-0.5, 0, 0.866). A point at distance 60 lands near (157,
	/// 0, -18).
	/// </summary>
	static readonly Vector3 ahead_ = Quaternion.Euler(0, -30, 0) * Vector3.forward;
	/// <summary>
	/// About (0.866, 0, 0.5). Its dot product with ahead_ is zero, so it points square to the right
	/// of the car's heading.
	/// </summary>
	static readonly Vector3 side_ = Quaternion.Euler(0, 60, 0) * Vector3.forward;

	public static void Boot(string dataPath)
	{
		// Reset comes first so a second Boot keeps nothing of the last run. The prefabs are built
		// inside Engine.Build so none of them wakes while being made.
		Engine.Reset();
		Directory.CreateDirectory(dataPath);
		Application.persistentDataPath = dataPath;
		Engine.Build(Prefabs);
		Engine.AddScene("Logo", Logo);
		Engine.AddScene("LobbyHome", Lobby);
		Engine.AddScene("InGame", InGame);
		SceneManager.LoadScene("Logo");
		// Engine.Frame finishes with any pending scene load, so this frame brings in the Logo
		// scene requested above before the first command is read.
		Engine.Frame(frame_);
	}

	static void Logo()
	{
		LogoManager logo = Root<LogoManager>();
		// Every child that Fill made under LogoManager must carry a CanvasGroup, and each one
		// starts at alpha 0.
		for (int i = 0; i < logo.transform.childCount; i++) logo.transform.GetChild(i).GetComponent<CanvasGroup>().alpha = 0;
		Root<LoadingManager>();
		MainCamera();
	}

	static void Lobby()
	{
		Root<LoobyUIManager>();
		// Fill names each placeholder after its field, so these are field names. Find takes the
		// first live object with that name, active or not.
		foreach (string closed in new[] { "popupUIObject_", "howToPlayObj_", "reviewObj_", "UpgradeEffect_" }) Find(closed).SetActive(false);
		MainCamera();
	}

	// The ground, which the car leaves some way past the last checkpoint; the checkpoints on the car's heading, the first
	// pickups within 150 of its start; on the way a palm tree, a cactus and a flowerpot, and the others beside it.
	static void InGame()
	{
		GameManager game = Root<GameManager>();
		for (int i = 0; i < game.transform.childCount; i++) game.transform.GetChild(i).gameObject.SetActive(false);
		Root<GameUIManager>();
		// Child 0, the first placeholder Fill made under MapManager, holds the checkpoints.
		Transform points = Root<MapManager>().transform.GetChild(0);
		// Of the two within 150, a run's first draw of Random picks the second: the first pickup is at 60, all else ahead.
		foreach (float distance in new[] { 110f, 60f, 200f, 280f })
		{
			Transform point = new GameObject("Point" + distance).transform;
			point.SetParent(points);
			point.position = start_ + ahead_ * distance;
		}
		// The top face is at y = 0, with x from -400 to 400 and z from -400 to 250. Along ahead_
		// from start_, the car reaches z = 250 after about 370, past the checkpoint at 280.
		Box("Ground", Defines.STATIC_DATA.OBJECT_TAG_GROUND, new Vector3(0, -1, -75), new Vector3(800, 2, 650));
		string[] obstacles = { Defines.STATIC_DATA.OBJECT_TAG_PALMTREE, Defines.STATIC_DATA.OBJECT_TAG_CACTUS_01, Defines.STATIC_DATA.OBJECT_TAG_FLOWERPOT_A,
			Defines.STATIC_DATA.OBJECT_TAG_NORMALTREE, Defines.STATIC_DATA.OBJECT_TAG_CACTUS_02, Defines.STATIC_DATA.OBJECT_TAG_FLOWERPOT_B };
		// i % 3 gives 130, 230 or 330 ahead. The first three sit on the path and the rest 15 to
		// the right, so Cactus02 (i = 4) is at start_ + ahead_ × 230 + side_ × 15.
		for (int i = 0; i < obstacles.Length; i++)
			Box(obstacles[i], obstacles[i], start_ + ahead_ * (130 + 100 * (i % 3)) + (i < 3 ? Vector3.zero : side_ * 15), new Vector3(1, 3, 1));
		MainCamera();
	}

	static void Prefabs()
	{
		var cars = new XMLMyCar();
		cars.Load();
		// One car prefab per row of the MyCar table, registered under Prefab/Character/ plus that
		// row's prefabName.
		for (int i = 0; i < cars.GetSize(); i++) Resources.Register("Prefab/Character/" + cars.GetprefabName(i), Car());

		GameObject enemy = Body("Enemy", "Enemy");
		GameObject model = Child(enemy, "Base");
		model.AddComponent<MeshRenderer>();
		GameObject wheels = Child(model, "Wheel");
		for (int i = 0; i < 4; i++) Child(wheels, "Wheel" + i, typeof(WheelCollider), typeof(WheelSkid));
		foreach (string effect in new[] { "ExplosionSmall", "FX_Smoke", "FX_Hit" }) Child(enemy, effect);
		Resources.Register("Prefab/Enemy", enemy);

		GameObject bullet = new GameObject("FX_Bullet") { tag = "Bullet" };
		Trigger(bullet, new Vector3(1, 1, 2));
		Resources.Register("Prefab/FX_Bullet", bullet);

		GameObject point = Script<CheckPoint>("CheckPoint").gameObject;
		point.AddComponent<MeshRenderer>();
		Trigger(point, Vector3.one * 8);
		Resources.Register("Prefab/CheckPoint", point);

		var people = new GameObject("HumanPackage");
		for (int i = 0; i < 3; i++) Script<Human>("Human").transform.SetParent(people.transform);
		Resources.Register("Prefab/HumanPackage", people);
	}

	static GameObject Car()
	{
		GameObject car = Body("Car", "Player");
		Character character = car.AddComponent<Character>();
		// rigidBody_ is set to the car's own Rigidbody before Fill, and Fill fills only null
		// fields, so no separate placeholder body is made. First throws if Character has no
		// serialized field with that name.
		Serializer.Fields(typeof(Character)).First(f => f.Name == "rigidBody_").SetValue(character, car.GetComponent<Rigidbody>());
		Fill(character);
		// baseTrans_ and the effect objects below are Fill's placeholders for Character's fields,
		// found by field name.
		car.transform.Find("baseTrans_").gameObject.AddComponent<MeshRenderer>();
		car.transform.Find("MinusHPEffect_").gameObject.AddComponent<AniEvent>().gameObject.AddComponent<MinusHPAnimation>();
		foreach (string effect in new[] { "deadEffect_", "hpDownEffect_", "turboEffect_", "crashEffect_", "gunFireEffect_", "MinusHPEffect_" }) car.transform.Find(effect).gameObject.SetActive(false);
		return car;
	}

	static GameObject Body(string name, string tag)
	{
		var go = new GameObject(name, typeof(Rigidbody)) { tag = tag };
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(0, 0.5f, 0);
		box.size = new Vector3(2, 1, 4);
		return go;
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static void Trigger(GameObject go, Vector3 size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = size;
	}

	static void Box(string name, string tag, Vector3 position, Vector3 size)
	{
		var go = new GameObject(name) { tag = tag };
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = size;
	}

	static void MainCamera()
	{
		new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
	}

	static T Root<T>() where T : MonoBehaviour { return Script<T>(typeof(T).Name); }

	static T Script<T>(string name) where T : MonoBehaviour
	{
		T script = new GameObject(name).AddComponent<T>();
		Fill(script);
		return script;
	}

	// As a scene fills a script's fields: a placeholder named after the field, with the component its type needs.
	static void Fill(Component script)
	{
		foreach (FieldInfo f in Serializer.Fields(script.GetType()))
		{
			Type type = f.FieldType;
			// InitEmpty leaves new serialized arrays at length 0, never null. An empty Object
			// array gets four placeholders named after the field plus an index, as f0 to f3 for a
			// field f. A single Object field gets one only while it is null or destroyed, so
			// fields set beforehand stay.
			if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType()) && ((Array)f.GetValue(script)).Length == 0)
			{
				Array items = Array.CreateInstance(type.GetElementType(), 4);
				for (int i = 0; i < items.Length; i++) items.SetValue(Make(type.GetElementType(), f.Name + i, script), i);
				f.SetValue(script, items);
			}
			else if (typeof(Object).IsAssignableFrom(type) && f.GetValue(script) as Object == null) f.SetValue(script, Make(type, f.Name, script));
		}
	}

	static Object Make(Type type, string name, Component owner)
	{
		// Other Object types are made by their constructor and get no object of their own.
		if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) return (Object)Activator.CreateInstance(type);
		bool ui = typeof(Graphic).IsAssignableFrom(type) || type == typeof(RectTransform);
		GameObject go = Child(owner.gameObject, name, ui ? new[] { typeof(RectTransform) } : new Type[0]);
		if (type == typeof(GameObject)) return go;
		// A Transform field gets the placeholder's own transform. A script field's placeholder is
		// filled in turn, nesting its own placeholders under it.
		if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
		Component c = go.AddComponent(type);
		if (c is MonoBehaviour) Fill(c);
		return c;
	}

	static GameObject Find(string name) { return Engine.Objects.FirstOrDefault(o => o.name == name); }

	public static void Command(string line)
	{
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		switch (w[0])
		{
			case "wait":
				for (int i = 0; i < Math.Round(float.Parse(w[1], CultureInfo.InvariantCulture) * 60) && !Engine.Quit; i++) Engine.Frame(frame_);
				break;
			case "click":
				Click(w[1], w[2], w.Length > 3 ? w[3] : null);
				break;
			case "touch":
				// Numbers are read in pairs as touch positions. An odd last number is dropped, and
				// touch alone sets no touches.
				Input.SetTouches(Enumerable.Range(0, (w.Length - 1) / 2).Select(i => new Vector2(float.Parse(w[1 + 2 * i], CultureInfo.InvariantCulture), float.Parse(w[2 + 2 * i], CultureInfo.InvariantCulture))).ToArray());
				break;
			case "key":
				Input.PressKey(Enum.Parse<KeyCode>(w[1]));
				Engine.Frame(frame_);
				break;
			case "show":
				Show();
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
	}

	// As a button calls its script: a public method of the script on the active object of that name.
	static void Click(string objectName, string method, string arg)
	{
		// Only active objects count. The first one with the name gives its first MonoBehaviour,
		// and GetMethod finds public methods only.
		MonoBehaviour script = Engine.Objects.Where(o => o.activeInHierarchy && o.name == objectName).Select(o => o.GetComponent<MonoBehaviour>()).FirstOrDefault();
		MethodInfo mi = script == null ? null : script.GetType().GetMethod(method);
		if (mi == null)
		{
			Console.WriteLine("no " + objectName + " " + method);
			return;
		}
		// Without an argument, the parameters' declared defaults are passed. With one, the same
		// text is converted for every parameter, so "3" becomes 3 for an int.
		object[] args = mi.GetParameters().Select(p => arg == null ? p.DefaultValue : Arg(p.ParameterType, arg)).ToArray();
		// An exception from the method is reported like a script error, and the commands go on.
		try { mi.Invoke(script, args); }
		catch (TargetInvocationException e) { Engine.Report(e.InnerException); }
	}

	static object Arg(Type type, string text)
	{
		// Objects are looked up by name among all live ones, active or not. A missing name gives
		// null.
		if (type == typeof(GameObject)) return Find(text);
		if (type == typeof(Transform)) return Find(text)?.transform;
		return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	static void Show()
	{
		var active = Engine.Objects.Where(o => o.activeInHierarchy).ToList();
		Console.WriteLine("scene " + Engine.Scene);
		Console.WriteLine("active: " + string.Join(", ", active.Select(o => o.name)));
		foreach (GameObject o in active)
		{
			if (o.GetComponent<Text>() is Text text) Console.WriteLine("text " + o.name + ": " + text.text);
			if (o.GetComponent<Image>() is Image image) Console.WriteLine("image " + o.name + ": " + image.fillAmount.ToString("0.00"));
			if (o.tag == "Player" || o.tag == "Enemy") Console.WriteLine((o.tag == "Player" ? "car " : "police ") + o.transform.position);
		}
	}
}

// Stand-in for MinusHPEffect_'s animation: at its end its event calls AniEvent.GameObjectDisable.
class MinusHPAnimation : MonoBehaviour
{
	/// <summary>
	/// Each enable schedules the end one second of game time later, so the effect hides itself
	/// again after each showing.
	/// </summary>
	void OnEnable() { Invoke("AnimationEnd", 1f); }
	void AnimationEnd() { GetComponent<AniEvent>().GameObjectDisable(); }
}
