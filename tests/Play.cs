using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game keeps its singletons in statics: one run at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One run of the program on a fresh save folder, driven by the host's typed commands, in the device's culture (invariant unless given).
public sealed class Play : IDisposable
{
	readonly string save_ = Path.Combine(Path.GetTempPath(), "chase-tests", Guid.NewGuid().ToString("N"));

	public Play(string culture = "") { CultureInfo.CurrentCulture = new CultureInfo(culture); Player.Boot(save_); }
	public void Restart() { Player.Boot(save_); }

	public Play Do(params string[] commands)
	{
		foreach (string command in commands) Player.Command(command);
		return this;
	}

	public bool Until(Func<bool> done, float seconds = 40)
	{
		for (int i = 0; i < seconds * 60 && !done(); i++) Do("wait 0.017");
		return done();
	}

	public Play Lobby()
	{
		Assert.True(Until(() => Engine.Scene == "LobbyHome", 10));
		return Do("wait 0.1");
	}

	// The very first race shows how to play; closing it starts the race.
	public Play Race()
	{
		return Lobby().Do("click LoobyUIManager OnCilckRaceStart", "click popupUIObject_ OnClickHowToPlayClose").Playing();
	}

	public Play Playing()
	{
		Assert.True(Until(() => GameManager.instance_ != null && GameManager.instance_.GetGameState == Defines.GAME_STATE.PLAYING, 5));
		return this;
	}

	public Play Pickup()
	{
		Assert.True(Until(() => EnemyManager.Instance.IsRespwan));
		return this;
	}

	public Play Busted()
	{
		Assert.True(Until(() => Shown("bustedObj_")));
		return this;
	}

	public static GameObject Get(string name) { return Engine.Objects.OrderBy(o => !o.activeInHierarchy).FirstOrDefault(o => o.name == name); }
	public static bool Shown(string name) { return Engine.Objects.Any(o => o.name == name && o.activeInHierarchy); }
	public static string Text(string name) { return Get(name).GetComponent<Text>().text; }
	public static float Fill(string name) { return Get(name).GetComponent<Image>().fillAmount; }
	public static Defines.PlayerData Data { get { return GameDataManager.Instance.GetPlayerData; } }
	public static Character Car { get { return GameManager.instance_.GetCharacter; } }
	public static int Police { get { return EnemyManager.Instance.GetEnemyList.Count; } }

	public static string Music
	{
		get
		{
			AudioSource bgm = Get("SoundManager").GetComponent<AudioSource>();
			return bgm.isPlaying ? bgm.clip.name : null;
		}
	}

	// A paid purchase, as the store hands it to billing's callback.
	public static UnityEngine.Purchasing.Product Paid(string id)
	{
		var product = new UnityEngine.Purchasing.Product { receipt = "receipt" };
		product.definition.id = id;
		return product;
	}

	public static string Output(Action run)
	{
		TextWriter console = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try { run(); }
		finally { Console.SetOut(console); }
		return output.ToString();
	}

	// A script's exception fails the test, as it would break the job.
	public void Dispose()
	{
		Directory.Delete(save_, true);
		Assert.Empty(Engine.Errors);
	}
}
