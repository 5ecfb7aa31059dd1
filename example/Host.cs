// The example host: does the engine's part for the game scripts (builds each scene as the
// inspector wires it, runs frames, passes clicks, keys, triggers and signals in) and prints what
// the screen shows. It reads one command a line; README.md lists them.
using System.Globalization;
using MadLevelManager;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	/// <summary>
	/// The scene's main behaviour. The click command calls its public methods by name, and Show
	/// prints its public fields. Build sets it, and it stays null in the level-select scene.
	/// </summary>
	public static MonoBehaviour script;
	/// <summary>
	/// These handles are kept so the enemy, crash and show commands can reach the gameplay scene's
	/// objects. They keep pointing at the last gameplay scene's objects after another scene loads.
	/// </summary>
	static CarParked truck;
	static EnemyCollider enemy;
	static ArrowScript arrow;

	/// <summary>
	/// The main menu loads first. Commands are then read until input ends, a line reads quit, or
	/// Application.Quit sets Engine.quit. A command that throws prints its message after "? " and
	/// the loop goes on.
	/// </summary>
	public static void Main()
	{
		Load("MainMenu");
		for (string line; !Engine.quit && (line = Console.ReadLine()) != null && line != "quit";)
			try
			{
				Do(line);
			}
			catch (Exception e)
			{
				Console.WriteLine("? " + e.Message);
			}
	}

	public static void Load(string scene)
	{
		// The loader must be set before Run. LoadLevel only records the scene name, and Run then
		// clears the old scene and calls the loader to build the new one.
		Engine.loader = Build;
		Engine.Run(() => Application.LoadLevel(scene));
	}

	public static void Do(string line)
	{
		// Only the first space splits here, so word[1] keeps whole level names such as "Level 3"
		// for select. The arguments split on every space, so "frames 1 300" gives ["1", "300"].
		var word = line.Split(' ', 2);
		var arg = word.Length > 1 ? word[1].Split(' ') : [];
		// A command that matches no case does nothing.
		switch (word[0])
		{
			case "click":
				// The method is invoked inside Run, so a scene load it asks for happens at once.
				// An unknown method name makes GetMethod return null, and the Invoke call then
				// throws.
				Engine.Run(() => script.GetType().GetMethod(arg[0]).Invoke(script, null));
				break;
			case "hold":
				// The key counts as down only for the next frame, because Engine.Frame clears held
				// afterwards.
				Engine.held.Add(Enum.Parse<KeyCode>(arg[0]));
				break;
			case "frames":
				// Each frame lasts 0.02 seconds unless a length is given. The invariant culture
				// keeps "0.5" readable under any locale. "frames 1 300" runs one frame of 300
				// seconds.
				for (int i = int.Parse(arg[0]); i > 0; i--)
					Engine.Frame(arg.Length > 1 ? float.Parse(arg[1], CultureInfo.InvariantCulture) : 0.02f);
				break;
			case "enemy":
				// These need a gameplay scene to have been built. The crash command sends the same
				// message the other way round.
				Engine.Send(enemy, "OnTriggerEnter", truck.GetComponent<Collider>());
				break;
			case "crash":
				Engine.Send(truck, "OnTriggerEnter", enemy.GetComponent<Collider>());
				break;
			case "signal":
				var name = arg[0].Split('.');
				// The field must be static, since SetValue gets no target. Convert.ChangeType
				// turns the text into the field's type, and the value is "true" when none is
				// given.
				var field = typeof(GamePlay).Assembly.GetType(name[0]).GetField(name[1]);
				field.SetValue(null, Convert.ChangeType(arg.Length > 1 ? arg[1] : "true", field.FieldType));
				break;
			case "select":
				Engine.Run(() => MadLevel.LoadLevelByName(word[1]));
				break;
			case "show":
				Show();
				break;
		}
	}

	static GameObject Obj(string name) => new GameObject(name);

	/// <summary>
	/// Objs("parking", 12) names the objects parking0 to parking11.
	/// </summary>
	static GameObject[] Objs(string name, int count) => Enumerable.Range(0, count).Select(i => Obj(name + i)).ToArray();

	static T Add<T>(string name) where T : Component, new() => Obj(name).AddComponent<T>();

	/// <summary>
	/// Only entries of type Level are printed, in file order.
	/// </summary>
	static void Levels() =>
		Console.WriteLine("levels: " + string.Join(", ", MadLevel.activeConfiguration.levels.Where(l => l.type == MadLevel.Type.Level).Select(l => l.name)));

	/// <summary>
	/// Engine.Run calls this after the old scene is cleared, and it wires fields as an inspector
	/// would. Every scene gets allAds. Any scene name other than MainMenu and MadLevel gets the
	/// gameplay build.
	/// </summary>
	static void Build(string scene)
	{
		// This reset keeps the level-select scene's script null, so Show falls back to the level
		// list.
		script = null;
		Add<allAds>("allAds");
		if (scene == "MainMenu")
		{
			var menu = Add<MainMenu>("MainMenu");
			menu.gameObject.AddComponent<AudioSource>();
			menu.exitPanel = Obj("exitPanel");
			menu.settings = Obj("settings");
			menu.mainPanel = Obj("mainPanel");
			menu.ratePanel = Obj("ratePanel");
			menu.btn1 = Obj("btn1");
			menu.click = new AudioClip { name = "click" };
			menu.volumeBtn = Add<Button>("volumeBtn");
			menu.volumeBtn.gameObject.AddComponent<Image>();
			script = menu;
		}
		else if (scene == "MadLevel")
			Levels();
		else
		{
			var play = Add<GamePlay>("GamePlay");
			play.score = Add<Text>("score");
			play.time = Add<Text>("time");
			play.levelNumber = Add<Text>("levelNumber");
			play.successScore = Add<Text>("successScore");
			play.failedScore = Add<Text>("failedScore");
			play.progressBar = Add<Image>("progressBar");
			play.success = Obj("success");
			play.fail = Obj("fail");
			play.pause = Obj("pause");
			play.backgroundMusic = Obj("backgroundMusic");
			play.levelUpSound = Obj("levelUpSound");
			play.parking = Objs("parking", 12);
			// The spots lie along x at i*10-55, so parking0 is at (-55, 0, 40) and parking11 at
			// (55, 0, 40). Each spot therefore gives the arrow its own direction.
			for (int i = 0; i < 12; i++)
				play.parking[i].transform.position = new Vector3(i * 10 - 55, 0, 40);
			play.oilDrums = Objs("oilDrum", 10);
			play.arrows = Objs("arrows", 12);
			play.Players = Obj("Player");
			play.Players.tag = "Player";
			play.Players.AddComponent<Collider>();
			play.vehiclePosition = play.Players.transform;
			truck = play.Players.AddComponent<CarParked>();
			truck.rb = play.Players.AddComponent<Rigidbody>();
			truck.levelUpAnimation = Obj("levelUpAnimation");
			truck.parkingCollider = play.parking;
			arrow = Add<ArrowScript>("arrow");
			// The arrow's targets follow the same order as the parking array, so target i is spot
			// i.
			arrow.target = play.parking.Select(p => p.transform).ToArray();
			truck.arrow = arrow.gameObject;
			enemy = Add<EnemyCollider>("enemy");
			enemy.gameObject.tag = "Enemy";
			enemy.gameObject.AddComponent<Collider>();
			Add<VehicleCamera>("VehicleCamera");
			Obj("Item[Button](Clone)");
			script = play;
		}
	}

	/// <summary>
	/// A line a public field of the scene's script: an object on or off, an array the indices that
	/// are on, a text its text, an image its fill, colour and sprite.
	/// </summary>
	static void Show()
	{
		if (script == null)
			Levels();
		// With a null script, the "?? []" fallback leaves the loop empty. An Image field matches
		// the Image case through its own GetComponent, and so does a Button that carries an Image.
		// Anything else prints as is.
		foreach (var field in script?.GetType().GetFields() ?? [])
			Console.WriteLine(field.Name + ": " + field.GetValue(script) switch
			{
				GameObject g => g.activeSelf ? "on" : "off",
				GameObject[] a => string.Join(" ", Enumerable.Range(0, a.Length).Where(i => a[i].activeSelf)),
				Text t => t.text,
				Component c when c.GetComponent<Image>() is Image i => $"{i.fillAmount} {i.color} {i.sprite}",
				var v => v,
			});
		Console.WriteLine($"timeScale: {Time.timeScale}\nScore: {PlayerPrefs.GetInt("Score")}\nvolume: {AudioListener.volume}");
		// The arrow exists only in gameplay scenes.
		if (script is GamePlay)
			Console.WriteLine("arrow facing: " + arrow.transform.forward);
	}
}
