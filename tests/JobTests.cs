using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// What the game does, played through the scene that example/ builds. The engine stand-in and the
// game's statics are shared, so each test starts them over; xunit runs one class's tests one at a time.
public class JobTests {
	/// <summary>
	/// Collects the Play and Stop lines, level changes and Debug.Log output once the constructor
	/// redirects the console here.
	/// </summary>
	private readonly StringWriter m_log = new();
	private static readonly Vector3 s_back = new(0, 0, -1);

	/// <summary>
	/// The Note and Player statics are put back by reflection because Engine.Reset does not touch
	/// them. The closing Frame runs the scene's Awake, Start and Update once, so each test begins
	/// after that first frame.
	/// </summary>
	public JobTests() {
		Engine.Reset();
		SetStatic<Note>("s_showingNote", false);
		SetStatic<Note>("s_found", 0);
		SetStatic<Player>("s_inControl", true);
		Console.SetOut(m_log);
		Scene.Build();
		Engine.Frame();
	}

	private static void SetStatic<T>(string field, object value) =>
		typeof(T).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);

	private static void Frames(int count, params KeyCode[] keys) {
		for(int i = 0; i < count; i++)
			Engine.Frame(keys);
	}

	private static void Place(GameObject go, float x, float z) => go.transform.position = new Vector3(x, 0, z);

	/// <summary>
	/// Matches lines starting with "Play " plus the prefix, so "step" takes step1 to step3 but not
	/// the "monster step" lines.
	/// </summary>
	private string[] Played(string clip) => m_log.ToString().Split('\n').Where(l => l.StartsWith("Play " + clip)).ToArray();

	private static float Volume(string played) => float.Parse(played.Split(' ').Last());

	private static float Speed => Scene.player.GetComponent<CharacterMotor>().movement.maxForwardSpeed;

	private static void Tire(float tiredness) => Engine.Set(Scene.player.GetComponent<MovementManager>(), "m_tiredness", tiredness);

	/// <summary>
	/// The empty frame lets W count as freshly pressed in the next one.
	/// </summary>
	private static float Tap() {
		Engine.Frame();
		Engine.Frame(KeyCode.W);
		return Speed;
	}

	// Clicks the note from just within reach, waits for the camera, closes it and waits again.
	private static void Read(int note) {
		// One unit before the note's centre puts the player 0.9 from its near face. The empty
		// frame makes the click a fresh press, and each wait of 12 frames is 0.6 s.
		Place(Scene.player, 0, Scene.notes[note].transform.position.z - 1);
		Engine.Frame();
		Engine.Frame(KeyCode.Mouse0);
		Frames(12);
		Engine.Frame(KeyCode.Space);
		Frames(12);
	}

	/// <summary>
	/// Returns whether doom is unmuted after one frame with the monster awake at the given spot and
	/// heading.
	/// </summary>
	private static bool MonsterSees(Vector3 at, Vector3 facing, params KeyCode[] held) {
		Scene.monster.active = true;
		Scene.monster.transform.position = at;
		Scene.monster.transform.rotation = Quaternion.LookRotation(facing);
		Engine.Frame(held);
		return !Scene.doom.mute;
	}

	private static void SkyLooksDownFrom(float height) {
		Scene.sky.transform.position = new Vector3(0, height, 0);
		Scene.sky.transform.rotation = Quaternion.LookRotation(Vector3.down);
	}

	[Fact]
	public void StartButtonAsksForTheScene() {
		new GameObject("Title").AddComponent<StartGame>().StartGameNow();
		Assert.Equal("The Scene", Application.loadedLevelName);
	}

	[Fact]
	public void RenderCameraDrawsIntoTheScreensPointFilteredTexture() {
		var target = Scene.renderCam.GetComponent<Camera>().targetTexture;
		Assert.Same(GameObject.Find("Screen").renderer.material.mainTexture, target);
		Assert.Equal((320, 240, FilterMode.Point), (target.width, target.height, target.filterMode));
	}

	/// <summary>
	/// The wall has no Renderer and the other name matches nothing, so the camera's texture is
	/// expected to stay. The rounding matches a grid of 1/16, the pixelsPerUnit Build sets: 0.07 ×
	/// 16 = 1.12 rounds to 1, giving 0.0625, and 0.12 × 16 = 1.92 rounds to 2, giving 0.125.
	/// </summary>
	[Fact]
	public void TargetMissingOrWithoutRendererLeavesTheCameraAndRoundingKeepsZ() {
		var cam = new GameObject("Other Camera").AddComponent<Camera>();
		var before = cam.targetTexture = new RenderTexture(8, 8, 0);
		cam.gameObject.AddComponent<TargetRTex>().thingWithRTex = "Wall";
		cam.gameObject.AddComponent<TargetRTex>().thingWithRTex = "Nothing by this name";
		Engine.Frame();
		Assert.Same(before, cam.targetTexture);
		Assert.Equal(new Vector3(0.0625f, 0.125f, 0.3f), PixelTools.RoundToPixel(new Vector3(0.07f, 0.12f, 0.3f)));
	}

	[Fact]
	public void NoiseOffsetChangesEveryFrame() {
		var material = Scene.noise.renderer.material;
		var before = material.GetTextureOffset("_MainTex");
		Engine.Frame();
		Assert.NotEqual(before, material.GetTextureOffset("_MainTex"));
	}

	[Fact]
	public void WalkingPlaysAStepEachStepDistanceNeverTheSameClipTwice() {
		Frames(80, KeyCode.W);
		float walked = Scene.player.transform.position.z;
		var steps = Played("step").Select(l => l.Split(' ')[1]).ToArray();
		Assert.Equal(13f, walked, 0.01f);
		// Steps are expected every 0.6 to 0.8 units walked, so 13 units allow 16 to 21 clips.
		Assert.InRange(steps.Length, (int)(walked / 0.8f), (int)(walked / 0.6f));
		Assert.All(steps.Zip(steps.Skip(1)), pair => Assert.NotEqual(pair.First, pair.Second));
		Assert.All(Played("step"), l => Assert.Equal(0.5f, Volume(l)));
	}

	[Fact]
	public void CrouchingBeatsWindedAndWindedBeatsTheRunBoost() {
		Tire(2.1f);
		Engine.Frame(KeyCode.W, KeyCode.Space);
		Assert.Equal(1.5f, Speed);
		Assert.Equal(3f, Tap());
	}

	[Fact]
	public void TapsOlderThanTheTapWindowStopCounting() {
		// Three taps in a row are expected to reach a speed of 6. After 24 more frames (1.2 s) the
		// speed is expected back at 3.
		Tap();
		Tap();
		Assert.Equal(6f, Tap());
		Frames(24);
		Assert.Equal(3f, Speed);
	}

	[Fact]
	public void WindedTurnsOnOnlyPastTheMaximumAndOffOnlyBelowTheThreshold() {
		Tire(1.9f);
		Assert.Equal(4f, Tap());
		Tire(2.1f);
		Frames(300);
		Assert.Equal(3f, Tap());
		Frames(120);
		Assert.Equal(4f, Tap());
	}

	[Fact]
	public void CrouchingEasesTheCameraDownAndHalvesTheSteps() {
		Frames(20, KeyCode.W, KeyCode.Space);
		Assert.InRange(Scene.cam.transform.localPosition.y, -0.2f, -0.1f);
		Assert.NotEmpty(Played("step"));
		Assert.All(Played("step"), l => Assert.Equal(0.25f, Volume(l)));
		Frames(40);
		Assert.InRange(Scene.cam.transform.localPosition.y, 0.25f, 0.3f);
	}

	[Fact]
	public void WalkingTiresThePlayerAndPantingGrowsLouder() {
		Frames(45, KeyCode.W);
		var pants = Played("pant");
		Assert.Equal(0.1f, Volume(pants[0]));
		Assert.InRange(Volume(pants[1]), 0.15f, 0.3f);
	}

	[Fact]
	public void AClickSendsOnInteractToWhatItHitsWithinReach() {
		// The wall's near face is at 41.9 and note 3's at 39.9. A click from 41.2 is 0.7 from the
		// wall; from 38.5 it is 1.4 from the note and expected to change nothing; from 39 it is
		// 0.9 away and expected to reach the note.
		Place(Scene.player, 0, 41.2f);
		Engine.Frame(KeyCode.Mouse0);
		Assert.Contains("hit Wall", m_log.ToString());
		Place(Scene.player, 0, 38.5f);
		Engine.Frame();
		Engine.Frame(KeyCode.Mouse0);
		Assert.True(Player.InControl);
		Place(Scene.player, 0, 39f);
		Engine.Frame();
		Engine.Frame(KeyCode.Mouse0);
		Assert.False(Player.InControl);
	}

	[Fact]
	public void WalkingIntoANoteShowsItWithoutControlUntilSpaceThenWakesTheMonster() {
		var look = Scene.cam.GetComponent<MouseLook>();
		var motor = Scene.player.GetComponent<CharacterMotor>();
		// The player and note boxes overlap once their centres are less than 0.6 apart in z (half
		// of 1 + 0.2), so the trigger fires once the player passes z 29.4.
		Place(Scene.player, 0, 29f);
		Frames(5, KeyCode.W);
		Frames(12);
		Assert.True((Scene.cam.transform.position - new Vector3(0, 0, 28.2f)).magnitude < 1e-3f);
		Assert.Contains("Stop Note 1 hum", m_log.ToString());
		Assert.False(Player.InControl || motor.enabled || look.enabled || Scene.monster.active);
		Engine.Frame(KeyCode.Space);
		Assert.True(Scene.monster.active && Scene.doom.gameObject.active);
		Frames(12);
		Assert.True(Player.InControl && motor.enabled && look.enabled);
	}

	[Fact]
	public void ASecondTouchOfAFoundNoteDoesNothingWhileAClickShowsItAgain() {
		Read(0);
		Place(Scene.player, 0, 29f);
		Frames(5, KeyCode.W);
		Assert.True(Player.InControl);
		Place(Scene.player, 0, 29f);
		Engine.Frame(KeyCode.Mouse0);
		Assert.False(Player.InControl);
	}

	[Fact]
	public void OnlyOneNoteIsShownAtATime() {
		Place(Scene.player, 0, 29f);
		Engine.Frame(KeyCode.Mouse0);
		Frames(12);
		Scene.notes[1].SendMessage("OnInteract", SendMessageOptions.DontRequireReceiver);
		Frames(12);
		Assert.True((Scene.cam.transform.position - new Vector3(0, 0, 28.2f)).magnitude < 1e-3f);
	}

	[Fact]
	public void TheThirdDifferentNoteWakesTheSkyMonster() {
		var animation = Scene.sky.GetComponent<Animation>();
		Read(0);
		Read(0);
		Read(0);
		Read(1);
		Assert.False(animation.isPlaying);
		Read(2);
		Assert.True(animation.isPlaying);
	}

	[Fact]
	public void AMonsterWalkingIntoANoteDoesNothing() {
		MonsterSees(new Vector3(0, 0, 29.2f), Vector3.forward);
		Frames(5);
		Assert.Contains("lol", m_log.ToString());
		Assert.True(Player.InControl);
	}

	[Fact]
	public void TheMonsterChasesThePlayerItSeesAndEndsTheGameWithinTwoUnits() {
		Assert.True(MonsterSees(new Vector3(0, 0, 4), s_back));
		Frames(12);
		Assert.Equal("END", Application.loadedLevelName);
	}

	[Fact]
	public void CaptureNeedsBothSightAndUnderTwoUnits() {
		// At 1.5 but facing away, the monster is not expected to see the player. At 3 and facing
		// the player it sees them, but it is beyond two units, so the level name stays null.
		Assert.False(MonsterSees(new Vector3(0, 0, 1.5f), Vector3.forward));
		Assert.True(MonsterSees(new Vector3(0, 0, 3f), s_back));
		Assert.Null(Application.loadedLevelName);
	}

	[Fact]
	public void AWallHidesThePlayerUnlessTheSkyMonsterSeesThem() {
		// The wall, moved to z 3, spans 2.9 to 3.1 between the monster at 5 and the player at the
		// origin.
		Place(Scene.wall, 0, 3);
		Assert.False(MonsterSees(new Vector3(0, 0, 5), s_back));
		SkyLooksDownFrom(4);
		Assert.True(MonsterSees(new Vector3(0, 0, 5), s_back));
	}

	[Fact]
	public void ADuckingPlayerFarAwayIsNotSeenWhereAStandingOneIs() {
		Assert.True(MonsterSees(new Vector3(0, 0, 8), s_back));
		Assert.False(MonsterSees(new Vector3(0, 0, 8), s_back, KeyCode.Space));
	}

	[Fact]
	public void TheCloseStandingPlayerIsSeenAtThreeTimesTheAngleButNotWhenDucking() {
		// This heading is 60 degrees off the line to the player: its dot product with (0, 0, -1)
		// is 0.5.
		var aside = new Vector3(0.87f, 0, -0.5f);
		Assert.True(MonsterSees(new Vector3(0, 0, 4), aside));
		Assert.False(MonsterSees(new Vector3(0, 0, 4), aside, KeyCode.Space));
	}

	[Fact]
	public void TheMonsterStepsLoudlyAsItMoves() {
		Scene.monster.active = true;
		Frames(40);
		Assert.NotEmpty(Played("monster step"));
		Assert.All(Played("monster step"), l => Assert.Equal(1.5f, Volume(l)));
	}

	[Fact]
	public void TintGoesFromTheFarColourToTheCloseColour() {
		var material = Scene.tint.renderer.material;
		// At 40 the monster is beyond the 30-unit farthest distance, and at 1 it is inside the
		// 2-unit closest distance, so each end colour is expected exactly.
		Place(Scene.monster, 0, 40);
		Engine.Frame();
		Assert.Equal(new Color(0, 0, 0, 0), material.GetColor("_TintColor"));
		Place(Scene.monster, 0, 1);
		Engine.Frame();
		Assert.Equal(new Color(1, 0, 0), material.GetColor("_Color"));
	}

	[Fact]
	public void TheSkyMonsterLabelsWhetherItSeesThePlayerAndEndsTheGameClose() {
		// The sky monster starts 40 ahead and 5 up. Moved 4 above the player and looking down, it
		// is expected to see them; at 1.8 above, it is expected to end the game.
		Assert.Equal("False", GUI.label);
		SkyLooksDownFrom(4);
		Engine.Frame();
		Assert.Equal("True", GUI.label);
		Assert.Null(Application.loadedLevelName);
		SkyLooksDownFrom(1.8f);
		Engine.Frame();
		Assert.Equal("END", Application.loadedLevelName);
	}
}
