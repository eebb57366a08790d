// Does the engine's part: presses the title's Start button, builds the game scene in code, turns
// each typed line "[N] [KEY ...]" into N frames with those keys held and prints what the player sees.
using System;
using System.Linq;
using UnityEngine;

// The scene is built only if StartGameNow has set the level name to "The Scene", as the first test
// expects it to.
new GameObject("Title").AddComponent<StartGame>().StartGameNow();
if(Application.loadedLevelName == "The Scene")
	Scene.Build();
string line;
// Reading stops at the end of input, where ReadLine gives null, or once a frame has set the level
// name to "END".
while(Application.loadedLevelName != "END" && (line = Console.ReadLine()) != null) {
	// Empty entries are dropped, so extra spaces add no words.
	var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	// A leading integer is the frame count; without one, a single frame runs. "20 W Space" holds W
	// and Space for 20 frames, and an empty line runs one frame with nothing held.
	int frames = words.Length > 0 && int.TryParse(words[0], out int n) ? n : 1;
	// Integers are dropped wherever they stand, so "5 W 3" runs 5 frames holding only W. Every
	// other word must name a KeyCode exactly, case included, or Enum.Parse throws.
	var keys = words.Where(w => !int.TryParse(w, out _)).Select(Enum.Parse<KeyCode>).ToArray();
	// The level name is checked again before each frame, so nothing runs after the frame that
	// ended the game.
	for(int i = 0; i < frames && Application.loadedLevelName != "END"; i++)
		Engine.Frame(keys);
	Console.WriteLine(Scene.Status());
}

/// <summary>
/// Build fills these statics for Status and the tests to read, so Build must run before Status.
/// </summary>
public static class Scene {
	public static GameObject player, cam, monster, sky, tint, noise, renderCam, wall;
	public static GameObject[] notes;
	public static AudioSource doom;

	/// <summary>
	/// Clips("step", 3, 0.3f) gives step1, step2 and step3, each 0.3 s long.
	/// </summary>
	static AudioClip[] Clips(string name, int count, float length) =>
		Enumerable.Range(1, count).Select(i => new AudioClip { name = name + i, length = length }).ToArray();

	/// <summary>
	/// Position and scale are local to the parent: the camera below sits 0.3 above the player's
	/// origin, and the crouch point sits 0.2 below it.
	/// </summary>
	static GameObject Make(string name, Vector3 position, Vector3 scale, Transform parent = null) {
		var go = new GameObject(name);
		if(parent)
			go.transform.parent = parent;
		go.transform.localPosition = position;
		go.transform.localScale = scale;
		return go;
	}

	/// <summary>
	/// Takes alternating field names and values and sets them by reflection before the component's
	/// Awake, which runs on the next frame. Each name must be a field of the component.
	/// </summary>
	static T Add<T>(GameObject go, params object[] fields) where T : Component, new() {
		var c = go.AddComponent<T>();
		for(int i = 0; i < fields.Length; i += 2)
			Engine.Set(c, (string)fields[i], fields[i + 1]);
		return c;
	}

	// The player walks +Z from the origin past three notes to a wall; the monster sleeps off the path.
	public static void Build() {
		var one = new Vector3(1, 1, 1);
		Add<PixelTools>(new GameObject("Pixel Tools"), "pixelsPerUnit", 16f);
		var screen = new GameObject("Screen");
		screen.AddComponent<Renderer>();
		screen.AddComponent<RTexer>();
		renderCam = new GameObject("Render Camera");
		renderCam.AddComponent<Camera>();
		Add<TargetRTex>(renderCam, "thingWithRTex", "Screen");
		noise = new GameObject("Noise");
		noise.AddComponent<Renderer>();
		noise.AddComponent<RandomUV>();

		player = Make("Player", Vector3.zero, one);
		var playerCollider = player.AddComponent<CharacterController>();
		player.AddComponent<CharacterMotor>();
		cam = Make("Camera", new Vector3(0, 0.3f), one, player.transform);
		cam.AddComponent<Camera>();
		cam.AddComponent<MouseLook>();
		var crouch = Make("Crouch Point", new Vector3(0, -0.2f), one, player.transform);
		Add<MovementManager>(player, "m_stepSounds", Clips("step", 3, 0.3f), "m_pantSounds", Clips("pant", 2, 0.8f),
			"m_crouchTransform", crouch.transform, "m_cam", cam.GetComponent<Camera>());
		Add<Player>(player, "m_camera", cam.GetComponent<Camera>());
		player.AddComponent<AudioSource>();

		sky = Make("Sky Monster", new Vector3(0, 5, 40), one);
		var animation = sky.AddComponent<Animation>();
		Add<SkyMonster>(sky, "m_raycastTo", player.transform, "m_playerCollider", playerCollider, "m_viewAngle", 30f,
			"m_turningRate", 45f, "m_seeingDistance", 8f, "m_seeingDistanceDucking", 6f, "m_animation", animation);

		// Placed off the walking line at x = 20 and turned to face +X.
		monster = Make("Monster", new Vector3(20, 0, 30), one);
		monster.transform.rotation = Quaternion.LookRotation(Vector3.right);
		monster.AddComponent<CharacterController>();
		doom = Make("Doom", Vector3.zero, one, monster.transform).AddComponent<AudioSource>();
		doom.clip = new AudioClip { name = "doom", length = 5 };
		Add<Monster>(monster, "m_raycastTo", player.transform, "m_playerCollider", playerCollider, "m_viewAngle", 30f,
			"m_slowRate", 1f, "m_fastRate", 4f, "m_doomSound", doom, "m_turningRate", 90f, "m_seeingDistance", 15f, "m_seeingDistanceDucking", 5f);
		Add<EnemyStepper>(monster, "m_stepSounds", Clips("monster step", 3, 0.4f));

		tint = new GameObject("Tint");
		tint.AddComponent<Renderer>();
		Add<MonsterProximityEffects>(tint, "m_closestDistance", 2f, "m_farthestDistance", 30f, "m_closestColour", new Color(1, 0, 0),
			"m_farthestColour", new Color(0, 0, 0, 0), "m_player", player.transform, "m_monster", monster.transform);

		// The notes are 0.2 thick and stand at z 30, 35 and 40, so each spans z ± 0.1 across the
		// player's path; the wall at 42 ends that path.
		notes = new[] { 30f, 35f, 40f }.Select((z, i) => Make("Note " + (i + 1), new Vector3(0, 0, z), new Vector3(1, 1, 0.2f))).ToArray();
		foreach(var note in notes) {
			// A trigger does not block CharacterController.Move, which sends it OnTriggerEnter on
			// the first move that overlaps it. The wall's solid collider stops the player.
			note.AddComponent<Collider>().isTrigger = true;
			note.AddComponent<AudioSource>().clip = new AudioClip { name = note.name + " hum", length = 3 };
			Add<Note>(note, "m_activateThis", monster);
		}
		wall = Make("Wall", new Vector3(0, 0, 42), new Vector3(4, 1, 0.2f));
		wall.AddComponent<Collider>();
	}

	/// <summary>
	/// The monster reads "asleep" while its object is inactive, and sky shows the text last passed
	/// to GUI.Label.
	/// </summary>
	public static string Status() {
		var target = renderCam.GetComponent<Camera>().targetTexture;
		return $"t={Time.time:F2} player={player.transform.position} speed={player.GetComponent<CharacterMotor>().movement.maxForwardSpeed:F1}"
			+ $" camera={cam.transform.position} monster={(monster.active ? monster.transform.position.ToString() : "asleep")}"
			+ $" doom={(doom.mute ? "muted" : "heard")} tint={tint.renderer.material.GetColor("_Color")}"
			+ $" sky={GUI.label} screen={target.width}x{target.height} {target.filterMode} noise={noise.renderer.material.GetTextureOffset("_MainTex")}";
	}
}
