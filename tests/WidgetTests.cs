/*
 * Tests that UI components do their jobs when built as the inspector would set them and then
 * driven by simulated frames and NGUI press messages. Each test starts from World.Fresh. Most
 * objects are created inactive so that fields can be set before the component's enable-time setup
 * runs when SetActive(true) is called. Time is advanced with Host.Run and Host.Frame, and the
 * tests assert on activity, sprite names and colours, alpha, positions and scales. The helpers
 * keep no state of their own: Down sends a bare press with no frame, while World's Press runs a
 * frame before the touch.
 */
using System.Reflection;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;
using static AspectRatioFixer;

// The UI components' jobs, each built as the inspector would set it and driven by frames and NGUI's touch messages.
public class WidgetTests
{
	/// <summary>
	/// Unity's SendMessage with DontRequireReceiver does nothing on an object that has no OnPress
	/// handler, where RequireReceiver would log an error.
	/// </summary>
	const SendMessageOptions Any = SendMessageOptions.DontRequireReceiver;

	/// <summary>
	/// The parent is attached before SetActive, so a child created with active false stays inactive
	/// under its parent, and components added to it do not run Awake or OnEnable until it is
	/// activated.
	/// </summary>
	static GameObject Obj(string name, GameObject parent = null, bool active = true)
	{
		var g = new GameObject(name);
		if (parent != null) g.transform.parent = parent.transform;
		g.SetActive(active);
		return g;
	}

	/// <summary>
	/// Adds and configures in one expression and returns the component, so a caller can chain
	/// .gameObject, as the ButtonSwitchPanel setup does.
	/// </summary>
	static T With<T>(GameObject g, Action<T> set) where T : Component { var c = g.AddComponent<T>(); set(c); return c; }

	/// <summary>
	/// Direct children only, in sibling order; objects destroyed with Destroy still count here
	/// until the frame ends.
	/// </summary>
	static GameObject[] Kids(GameObject g) => Enumerable.Range(0, g.transform.childCount).Select(i => g.transform.GetChild(i).gameObject).ToArray();

	/// <summary>
	/// Unlike Press, this runs no frame, so the press or release effect is checked at once.
	/// </summary>
	static void Down(GameObject g, bool down) => g.SendMessage("OnPress", down, Any);

	static void RunUntil(Func<bool> cond)
	{
		// At most 300 frames of 1/30 s, which is 10 simulated seconds; the assert after the loop
		// turns a condition that never holds into a failure rather than a hang.
		for (int i = 0; i < 300 && !cond(); i++) Host.Run(1 / 30f);
		Assert.True(cond());
	}

	/// <summary>
	/// The root is inactive and scaled by 2, with an Animator on it and a SpriteRenderer on a
	/// child, which is what the sheep tests reach through GetComponentInChildren.
	/// </summary>
	static void SheepPrefab(string model)
	{
		var p = Obj(model, null, false);
		p.AddComponent<Animator>();
		Obj("Body", p).AddComponent<SpriteRenderer>();
		p.transform.localScale = new Vector3(2, 2, 2);
		Host.RegisterPrefab("SheepSprite/" + model, p);
	}

	[Fact]
	public void PanelButtonsKeepOnePanelOpen()
	{
		World.Fresh();
		// Panels start hidden and the buttons active, so pressing a button is the only way a panel
		// opens.
		GameObject a = Obj("A", null, false), b = Obj("B", null, false), openA = Obj("OpenA"), openB = Obj("OpenB"), close = Obj("Close");
		foreach (var g in new[] { openA, openB, close }) g.AddComponent<UISprite>();
		openA.AddComponent<OpenPanelButton>().targetPanel = a;
		openB.AddComponent<OpenPanelButton>().targetPanel = b;
		// This button has no target panel, and the test expects pressing it to close whichever
		// panel is open.
		close.AddComponent<OpenPanelButton>();
		// Pressing down tints the sprite grey, but the panel only opens on release.
		Down(openA, true);
		Assert.Equal(Color.grey, openA.GetComponent<UISprite>().color);
		Down(openA, false);
		Assert.True(a.activeSelf);
		Press(openB);
		Assert.Equal((false, true), (a.activeSelf, b.activeSelf));
		// The static Open is used directly and must close b, which was opened by a button, so only
		// one panel stays open.
		OpenPanelButton.Open(a);
		Assert.Equal((true, false), (a.activeSelf, b.activeSelf));
		Press(close);
		Assert.False(a.activeSelf);

		var c = Obj("C");
		// The switch button is a child of C, and pressing it is expected to hide C, its parent,
		// and show b.
		var swap = With<ButtonSwitchPanel>(Obj("ToB", c), s => s.targetPanel = b).gameObject;
		var shut = Obj("Shut", b);
		shut.AddComponent<UISprite>();
		shut.AddComponent<CloseParentObject>();
		Press(swap);
		Assert.Equal((false, true), (c.activeSelf, b.activeSelf));
		Host.Frame();
		Press(shut);
		Assert.False(b.activeSelf);
	}

	[Fact]
	public void TabsShowOneTabAndDefaultsOpenFirst()
	{
		World.Fresh();
		var window = Obj("Window", null, false);
		var tabs = new GameObject[2];
		var buttons = new ButtonRadioSwitchPanel[2];
		for (int i = 0; i < 2; i++)
		{
			tabs[i] = Obj("Tab" + i, window);
			// With calls the lambda at once, so the captured loop variable i is read during its
			// own iteration.
			buttons[i] = With<ButtonRadioSwitchPanel>(Obj("Button" + i, window), r => { r.mySprite = r.gameObject.AddComponent<UISprite>(); r.myTab = tabs[i]; r.activeSprite = "on"; r.inactiveSprite = "off"; });
		}
		// Each tab button lists only the other button as its sibling.
		buttons[0].siblings = new[] { buttons[1] };
		buttons[1].siblings = new[] { buttons[0] };
		With<OpenSiblingPanel>(window, o => o.defaultButton = buttons[1]);
		window.SetActive(true);
		Func<string> shown = () => $"{tabs[0].activeSelf} {tabs[1].activeSelf} {buttons[0].mySprite.spriteName} {buttons[1].mySprite.spriteName}";
		Assert.Equal("False True off on", shown());
		Press(buttons[0].gameObject);
		Assert.Equal("True False on off", shown());

		var sibling = Obj("Sibling", null, false);
		// With a sibling set instead of a default button, activating the opener shows the sibling.
		With<OpenSiblingPanel>(Obj("Opener", null, false), o => o.sibling = sibling).gameObject.SetActive(true);
		Assert.True(sibling.activeSelf);

		var holder = Obj("Holder", null, false);
		GameObject first = Obj("Default", holder, false), other = Obj("Other", holder);
		With<DefaultPanelSelect>(holder, d => d.defaultPanel = first.transform);
		holder.SetActive(true);
		// The first activation shows the default panel and hides the other children.
		Assert.Equal((true, false), (first.activeSelf, other.activeSelf));
		holder.SetActive(false);
		other.SetActive(true);
		holder.SetActive(true);
		// On a later activation the other panel stays shown, so the test expects the default to be
		// applied only the first time.
		Assert.Equal((true, true), (first.activeSelf, other.activeSelf));
	}

	[Fact]
	public void FadeInFadesAndFliesIn()
	{
		World.Fresh();
		var g = Obj("Title", null, false);
		// The x of 10 must survive the fly-in: only y starts at the origin's -100 and returns to
		// 0.
		g.transform.localPosition = new Vector3(10, 0, 0);
		var w = g.AddComponent<UILabel>();
		With<FadeIn>(g, f => { f.fadeInSpeed = 2; f.flyInSpeed = 1; f.flyInOrigin = new Vector3(0, -100, 0); });
		g.SetActive(true);
		Host.Run(0.25f);
		Assert.InRange(w.alpha, 0.2f, 0.95f);
		Assert.InRange(g.transform.localPosition.y, -95f, -5f);
		Host.Run(1.2f);
		// After 1.45 s the alpha is exactly 1 and the position exactly restored, not merely close.
		Assert.Equal(1f, w.alpha);
		Assert.Equal(new Vector3(10, 0, 0), g.transform.localPosition);
	}

	[Fact]
	public void FadeButtonShowsHidesAndReversesTheBar()
	{
		World.Fresh();
		var bar = Obj("Bar");
		var w = bar.AddComponent<UISprite>();
		var fade = With<FadeInOut>(bar, f => { f.fadeInSpeed = 2; f.flyInSpeed = 2; f.flyInOrigin = new Vector3(0, 50, 0); });
		var button = Obj("Toggle");
		button.AddComponent<UISprite>();
		With<FadeButton>(button, b => b.fadeBar = fade);
		Host.Frame();
		// After the first frame the bar is hidden at alpha 0 and the fade component idles,
		// disabled.
		Assert.Equal((0f, false), (w.alpha, fade.enabled));
		Press(button);
		Host.Run(0.2f);
		float mid = w.alpha;
		Assert.InRange(mid, 0.05f, 0.95f);
		// A second press midway reverses the fade, so the alpha falls from its mid value instead
		// of restarting.
		Press(button);
		Host.Run(0.1f);
		Assert.True(w.alpha < mid);
		Host.Run(1);
		// Fully faded out, the bar rests at flyInOrigin and the component disables itself again.
		Assert.Equal((0f, new Vector3(0, 50, 0), false), (w.alpha, bar.transform.localPosition, fade.enabled));
		Press(button);
		Host.Run(1);
		Assert.Equal((1f, Vector3.zero, false), (w.alpha, bar.transform.localPosition, fade.enabled));
	}

	[Fact]
	public void BounceInOvershootsAndSettles()
	{
		World.Fresh();
		var g = Obj("Badge", null, false);
		var w = g.AddComponent<UISprite>();
		With<BounceIn>(g, b => { b.fadeInSpeed = 2; b.BounceInSpeed = 2; b.BounceCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1.3f), new Keyframe(1, 1)); });
		g.SetActive(true);
		float most = 0;
		for (int i = 0; i < 30; i++) { Host.Run(1 / 30f); most = Math.Max(most, g.transform.localScale.x); }
		Assert.InRange(most, 1.1f, 1.3f);
		Assert.Equal((Vector3.one, 1f), (g.transform.localScale, w.alpha));
	}

	[Fact]
	public void AnimatedSpritePlaysForthAndBack()
	{
		World.Fresh();
		var g = Obj("Flag", null, false);
		var s = g.AddComponent<UISprite>();
		With<AnimatedSprite>(g, a => { a.mySprite = s; a.start = 1; a.end = 3; a.speed = 40; });
		g.SetActive(true);
		var seen = s.spriteName;
		for (int i = 0; i < 6; i++) { Host.Run(1 / 30f); seen += s.spriteName; }
		// The initial name plus six frames runs 1 to 3 and back, and the end frames are not
		// repeated at the turns.
		Assert.Equal("1232123", seen);
	}

	[Fact]
	public void RandomBlinkBlinksEveryFiveToTenSeconds()
	{
		World.Fresh();
		var g = Obj("Eyes", null, false);
		var anim = g.AddComponent<Animator>();
		With<RandomBlink>(g, r => r.anim = anim);
		g.SetActive(true);
		Host.Run(4.5f);
		Assert.Empty(anim.triggers);
		Host.Run(26);
		// The name says one blink every 5 to 10 s; over the 30.5 s run that gives 30.5/10 ≈ 3 to
		// 30.5/5 ≈ 6 triggers, and none in the first 4.5 s.
		Assert.InRange(anim.triggers.Count, 3, 6);
	}

	[Fact]
	public void ProgressBarColourFollowsTheValue()
	{
		World.Fresh();
		var bar = Obj("Bar");
		var p = bar.AddComponent<UIProgressBar>();
		var fill = Obj("Fill", bar).AddComponent<UISprite>();
		Color red = new Color(1, 0, 0), green = new Color(0, 1, 0);
		// The value is set before the colour component is added, so its first frame already reads
		// 0.25 and gives a quarter of the way from red to green.
		p.value = 0.25f;
		With<ProgressBarColor>(bar, c => { c.sprite = fill; c.gradient = new Gradient { colorKeys = new[] { new GradientColorKey(red, 0), new GradientColorKey(green, 1) } }; });
		Host.Frame();
		Assert.Equal(Color.Lerp(red, green, 0.25f), fill.color);
		p.value = 1;
		Host.Frame();
		Assert.Equal(green, fill.color);
	}

	[Fact]
	public void CameraShakesAndQuakesBackToRest()
	{
		World.Fresh();
		var t = Obj("Camera").AddComponent<CameraShake>().transform;
		// A frame before shaking lets the component start with the camera at rest.
		Host.Frame();
		CameraShake.shake(new Vector3(1, 0, 0), new Vector3(0, 0, 10));
		float far = 0, turn = 0;
		for (int i = 0; i < 15; i++) { Host.Run(1 / 30f); far = Math.Max(far, Math.Abs(t.localPosition.x)); turn = Math.Max(turn, Quaternion.Angle(t.localRotation, Quaternion.identity)); }
		Assert.True(far > 1 && turn > 1);
		Host.Run(0.5f);
		// After a further 0.5 s the camera is back exactly at zero offset and rotation.
		Assert.Equal((Vector3.zero, 0f), (t.localPosition, Quaternion.Angle(t.localRotation, Quaternion.identity)));
		CameraShake.earthquake(1);
		float up = 0, aside = 0;
		for (int i = 0; i < 20; i++) { Host.Run(1 / 30f); up = Math.Max(up, Math.Abs(t.localPosition.y)); aside += Math.Abs(t.localPosition.x) + Quaternion.Angle(t.localRotation, Quaternion.identity); }
		// The earthquake only moves y: x and rotation stay zero in every sampled frame, so their
		// sum is exactly 0.
		Assert.Equal(0f, aside);
		Assert.True(up > 1);
		Host.Run(0.7f);
		Assert.Equal(Vector3.zero, t.localPosition);
	}

	[Fact]
	public void ScrollArrowsHideAtTheEnds()
	{
		World.Fresh();
		var view = Obj("View", null, false);
		var sv = view.AddComponent<UIScrollView>();
		sv.horizontalScrollBar = view.AddComponent<UIProgressBar>();
		GameObject left = Obj("Left"), right = Obj("Right");
		With<ScrollViewArrows>(view, a => { a.myScrollView = sv; a.leftArrow = left; a.rightArrow = right; });
		view.SetActive(true);
		Assert.Equal((false, true), (left.activeSelf, right.activeSelf));
		sv.horizontalScrollBar.value = 0.5f;
		// The arrows update on the scroll view's stopped-moving callback, so it is called by hand
		// after each value change.
		sv.onStoppedMoving();
		Assert.Equal((true, true), (left.activeSelf, right.activeSelf));
		sv.horizontalScrollBar.value = 1;
		sv.onStoppedMoving();
		Assert.Equal((true, false), (left.activeSelf, right.activeSelf));
	}

	[Fact]
	public void AspectRatioFixersStretchAcrossTheOrientation()
	{
		World.Fresh();
		// The private static init flag is cleared by reflection before and after the frame,
		// because Fresh does not reset it and it would carry into later tests.
		var init = typeof(AspectRatioFixer).GetField("init", BindingFlags.Static | BindingFlags.NonPublic);
		init.SetValue(null, false);
		Screen.width = 768;
		Screen.height = 1024;
		(UISprite, Transform, Transform) Fixer(fixerType type, orientationType o = orientationType.vertical)
		{
			var g = Obj(type.ToString());
			var s = g.AddComponent<UISprite>();
			s.SetDimensions(300, 600);
			var child = Obj("Child", g).transform;
			child.localPosition = new Vector3(30, 60, 0);
			With<AspectRatioFixer>(g, f => { f.type = type; f.orientation = o; });
			return (s, g.transform, child);
		}
		var scale = Fixer(fixerType.scaleThis);
		var tall = Fixer(fixerType.scaleThis, orientationType.horizontal);
		var all = Fixer(fixerType.scaleThisAndChildren);
		var move = Fixer(fixerType.repositionChildren);
		var both = Fixer(fixerType.scaleThisAndRepositionChildren);
		Host.Frame();
		init.SetValue(null, false);
		Assert.Equal((400, 600, 30f), (scale.Item1.width, scale.Item1.height, scale.Item3.localPosition.x));
		Assert.Equal((300, 800), (tall.Item1.width, tall.Item1.height));
		// Here the sprite keeps its width and the transform's x scale becomes 4/3 instead.
		Assert.Equal((300, 4 / 3f, 1f), (all.Item1.width, all.Item2.localScale.x, all.Item2.localScale.y));
		// Only child positions move: x goes from 30 to 40 while y stays 60.
		Assert.Equal((300, 40f, 60f), (move.Item1.width, move.Item3.localPosition.x, move.Item3.localPosition.y));
		Assert.Equal((400, 40f), (both.Item1.width, both.Item3.localPosition.x));
	}

	[Fact]
	public void IntroScrollsWaitsFadesAndLoadsTheNextScene()
	{
		World.Fresh();
		bool built = false;
		Host.RegisterScene(2, () => { built = true; new GameObject("Farm"); });
		var text = Obj("Intro");
		var label = text.AddComponent<UILabel>();
		With<IntroTextScroll>(text, s => { s.speed = 0.5f; s.pressedSpeed = 3; s.fadeSpeed = 2; s.targetPos = new Vector3(0, 100, 0); s.finishWaitTime = 1; s.nextScene = 2; });
		Host.Run(0.4f);
		float y = text.transform.localPosition.y;
		Assert.InRange(y, 5f, 60f);
		Down(text, true);
		Host.Run(0.2f);
		// Holding the press speeds the scroll: more than 35 units in 0.2 s.
		Assert.True(text.transform.localPosition.y - y > 35);
		Down(text, false);
		RunUntil(() => text.transform.localPosition.y == 100);
		Host.Run(0.7f);
		// About 0.7 s into the 1 s finish wait the text is still opaque and the scene not loaded.
		Assert.Equal((1f, false), (label.alpha, built));
		Host.Run(0.6f);
		Assert.InRange(label.alpha, 0.01f, 0.99f);
		Host.Run(0.7f);
		Assert.True(built);
		// Loading replaces the scene: the intro object is gone and the new scene's object exists.
		Assert.Null(Host.Find("Intro"));
		Assert.NotNull(Host.Find("Farm"));
	}

	[Fact]
	public void AutoLoadSceneAddsTheSceneThenRemovesItself()
	{
		World.Fresh();
		Host.RegisterScene(4, () => new GameObject("Extra"));
		With<AutoLoadScene>(Obj("Loader"), a => { a.delay = 0.5f; a.delay2 = 1; a.scene = 4; });
		Host.Run(0.3f);
		Assert.Null(Host.Find("Extra"));
		Host.Run(0.5f);
		Assert.NotNull(Host.Find("Extra"));
		// The scene is added alongside, not in place: the loader survives the load and removes
		// itself after delay2.
		Assert.NotNull(Host.Find("Loader"));
		Host.Run(1);
		Assert.Null(Host.Find("Loader"));
		Assert.NotNull(Host.Find("Extra"));
	}

	[Fact]
	public void ButtonsClickAndOpenTheUrlOnRelease()
	{
		World.Fresh();
		MasterAudio.MasterVolumeLevel = 1;
		var sound = Obj("Sound");
		sound.AddComponent<ButtonSound>();
		var link = Obj("Link");
		var s = link.AddComponent<UISprite>();
		With<ButtonURL>(link, b => b.URL = "https://example.com/farm");
		// Components start on this frame, since Down runs none.
		Host.Frame();
		var log = new StringWriter();
		Logged(log, () =>
		{
			Down(sound, true);
			Down(link, true);
			Assert.Equal(Color.grey, s.color);
			Assert.DoesNotContain("Sound", log.ToString());
			Down(sound, false);
			// The click sound plays on release, not on press, and shows in the captured console
			// output.
			Assert.Contains("Sound: Click", log.ToString());
			Assert.DoesNotContain("OpenURL", log.ToString());
			Down(link, false);
			Assert.Contains("OpenURL: https://example.com/farm", log.ToString());
			Assert.Equal(Color.white, s.color);
		});
	}

	[Fact]
	public void SheepSpriteShowsColoursFadesAndHides()
	{
		World.Fresh();
		SheepPrefab("AA01001");
		SheepPrefab("AA02001");
		var holder = Obj("Holder");
		var s = holder.AddComponent<SheepSprite>();
		s.Show("AA01001");
		var sheep = Assert.Single(Kids(holder));
		// Show instantiates the prefab as the holder's only child.
		Assert.Equal(("AA01001(Clone)", 0.36f), (sheep.name, (float)Math.Round(sheep.transform.localScale.x, 4)));
		s.TurnBlack();
		// TurnBlack colours the body black and stops its animation with speed 0.
		Assert.Equal((Color.black, 0f), (holder.GetComponentInChildren<SpriteRenderer>().color, holder.GetComponentInChildren<Animator>().speed));
		s.Show("AA02001");
		// The old sheep is destroyed at the end of the frame, so the frame is needed before only
		// the new one remains.
		Host.Frame();
		Assert.Equal("AA02001(Clone)", Assert.Single(Kids(holder)).name);
		var body = holder.GetComponentInChildren<SpriteRenderer>();
		// Hiding with the second argument true sets the body transparent at once, with no fade.
		s.Toggle(false, true);
		Assert.Equal(new Color(0, 0, 0, 0), body.color);
		s.TurnWhite();
		s.Toggle(true);
		Host.Run(0.15f);
		Assert.InRange(body.color.a, 0.1f, 0.9f);
		Host.Run(0.3f);
		Assert.Equal(Color.white, body.color);
		s.FadeIn();
		var anim = holder.GetComponentInChildren<Animator>();
		// FadeIn starts from black with the animation stopped, and reaches white at speed 1 by
		// about 1.2 s.
		Assert.Equal((Color.black, 0f), (body.color, anim.speed));
		Host.Run(0.4f);
		Assert.InRange(body.color.r, 0.2f, 0.8f);
		Host.Run(0.8f);
		Assert.Equal((Color.white, 1f), (body.color, anim.speed));
		// A sheep shown and faded in the same frame holds and resumes its own animation, not the old sheep's.
		s.Show("AA01001");
		s.FadeIn();
		// The replaced sheep is still a child until the frame ends, so the last child is the new
		// one.
		var lamb = Kids(holder)[^1].GetComponentInChildren<Animator>();
		Assert.Equal(0f, lamb.speed);
		Host.Run(1.2f);
		Assert.Equal(1f, lamb.speed);
		holder.SetActive(false);
		Host.Frame();
		// Deactivating the holder removes the shown sheep once the frame has run.
		Assert.Empty(Kids(holder));
	}

	[Fact]
	public void RandomSheepSpriteShowsARandomBreedWhileEnabled()
	{
		World.Fresh();
		var cfg = ShephardConfig.SheepCfg;
		// One prefab is registered for each breed key in the config, so any breed the component
		// picks can be instantiated.
		for (int i = 0; i < cfg.Count; i++) SheepPrefab(cfg.getKeyAt(i));
		var holder = Obj("Holder", null, false);
		holder.AddComponent<RandomSheepSprite>();
		var seen = new HashSet<string>();
		for (int i = 0; i < 8; i++)
		{
			holder.SetActive(true);
			seen.Add(Assert.Single(Kids(holder)).name);
			holder.SetActive(false);
			Host.Frame();
			Assert.Empty(Kids(holder));
		}
		// Eight activations are expected to show more than one breed.
		Assert.True(seen.Count > 1);
	}
}
