/*
 * Checks where clicks, touches, taps and gestures end up once the game's input scripts handle
 * them. One test runs the example as a separate process through Game and reads warrior positions
 * from its printed snapshots. The other tests build a scene in this process with a camera looking
 * down at a floor, feed in mouse or finger events, step the engine and record what Messenger
 * delivers. On these cameras the screen point 512,384 maps to the world origin and each pixel
 * spans 20/384 of a world unit, which is where the expected coordinates come from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class InputGameTests
{
	/// <summary>
	/// Reads each snapshot line that begins with "world Warrior" and parses the text after its
	/// second '(' up to the next comma as that warrior's x. It uses the invariant culture so the
	/// decimal point parses whatever the current culture is.
	/// </summary>
	private static float[] WarriorXs(string Shown)
	{
		return Shown.Split('\n').Where(Line => Line.StartsWith("world Warrior")).Select(Line => float.Parse(Line.Split('(')[2].Split(',')[0], System.Globalization.CultureInfo.InvariantCulture)).ToArray();
	}

	[Fact]
	public void ClicksOnTheGroundAndDrawnPathsSendTheWarriorsButClicksOnTheInterfaceDoNot()
	{
		using (Game TheGame = new Game())
		{
			// Game.Run turns the semicolons into newlines, so this is one command script, and its
			// five show commands give the five snapshots indexed 0 to 4 below.
			string[] Shown = MenuGameTests.Shows(TheGame.Run(MenuGameTests.ToLevel + ";tap TutorialOK;wait 10;show;click 934 691;wait 3;show;click 512 384;wait 4;show;"
				+ "touch down 512 384;touch move 650 384;touch move 800 384;show;touch up 800 384;wait 4;show"));
			// Before any input, and again after the click at 934,691, every warrior is still left
			// of x -14.
			Assert.All(WarriorXs(Shown[0]), X => Assert.True(X < -14.0f));
			Assert.All(WarriorXs(Shown[1]), X => Assert.True(X < -14.0f));
			// Integer division rounds the quota down: with 10 warriors, at least 7 must be within
			// 3 of x 0 after the click at the screen centre.
			Assert.True(WarriorXs(Shown[2]).Count(X => X > -3.0f && X < 3.0f) >= WarriorXs(Shown[2]).Length * 3 / 4);
			// While the finger is still down, the begin marker sits where the touch started, at
			// the centre.
			Assert.Contains("world GestureBeginMarker (0.0, 0.0)", Shown[3]);
			// After the drag ends at 800,384, more than half of the warriors must be past x 11.
			Assert.True(WarriorXs(Shown[4]).Count(X => X > 11.0f) > WarriorXs(Shown[4]).Length / 2);
			Assert.DoesNotContain("world GestureBeginMarker", Shown[4]);
		}
	}
}

public class InputTests : EngineTest
{
	/// <summary>
	/// Places a camera 50 units up, turned 90 degrees about x so it looks straight down with screen
	/// up along +z. Below it is a 40 by 30 floor on layer 8 whose top face is at y 0 (centre -0.5,
	/// height 1), so ground hits land at y 0.
	/// </summary>
	private static Camera TopDown()
	{
		GameObject Eye = new GameObject("Eye");
		Eye.tag = "MainCamera";
		Eye.transform.position = new Vector3(0, 50, 0);
		Eye.transform.rotation = Quaternion.AngleAxis(90.0f, new Vector3(1, 0, 0));
		Camera Made = Eye.AddComponent<Camera>();
		Made.orthographicSize = 20.0f;
		GameObject Floor = new GameObject("Floor");
		Floor.layer = 8;
		Floor.transform.position = new Vector3(0, -0.5f, 0);
		Floor.AddComponent<BoxCollider>().size = new Vector3(40, 1, 30);
		return Made;
	}

	[Fact]
	public void TheInputManagerSendsClickedGroundPointsToTheAgentsOfItsLayers()
	{
		TopDown();
		List<string> Sent = new List<string>();
		GameObject Listener = new GameObject("Listener");
		Messenger<LayerMask, Vector3>.AddListener(Listener, "SetNavMeshAgentsInLayersDestination", (ref LayerMask Layers, ref Vector3 Point) => Sent.Add(Layers.value + " " + Point));
		Messenger<LayerMask, Vector3, float>.AddListener(Listener, "SetNavMeshAgentsInLayersDestinationIfWithinRadius", (ref LayerMask Layers, ref Vector3 Point, ref float Radius) => Sent.Add(Layers.value + " " + Point + " within " + Radius));
		// The agents' mask is 1 << 9, whose value 512 leads every expected string; clicks are cast
		// only against layer 8, the floor.
		InputManager Clicks = Make<InputManager>("Input", I => { I.m_ControlLayers = 1 << 9; I.m_MouseCollisionLayerMask = 1 << 8; I.m_InputSampleInterval = 0.2f; });
		GameObject Interface = new GameObject("Interface");
		// The interface raycasts only layer 5, the layer the button below is put on.
		Interface.AddComponent<UIManager>().uiCamera = Camera.main;
		Interface.GetComponent<UIManager>().rayMask = 1 << 5;

		// Holding the button at the centre for 0.5 s with a 0.2 s sample interval yields three
		// sends of the same ground point, and the release adds none.
		Input.SetMouse(new Vector3(512, 384, 0), true);
		Engine.Run(0.5f);
		Input.SetMouse(new Vector3(512, 384, 0), false);
		Engine.Run(0.5f);
		Assert.Equal(new[] { "512 (0.0, 0.0, 0.0)", "512 (0.0, 0.0, 0.0)", "512 (0.0, 0.0, 0.0)" }, Sent);

		Sent.Clear();
		// Every press in this block must send nothing. The first lands on the layer 5 button above
		// the centre. The second, at x 2000, aims about (2000-512)*20/384 ≈ 77 units out, past the
		// floor's 20. The third comes while the world is paused.
		GameObject Button = new GameObject("Button");
		Button.layer = 5;
		Button.transform.position = new Vector3(0, 5, 0);
		Button.AddComponent<BoxCollider>().size = new Vector3(4, 1, 4);
		Input.SetMouse(new Vector3(512, 384, 0), true);
		Engine.Frame();
		Input.SetMouse(new Vector3(2000, 384, 0), false);
		Input.SetMouse(new Vector3(2000, 384, 0), true);
		Engine.Frame();
		UnityEngine.Object.DestroyImmediate(Button);
		bool Paused = true;
		Messenger<bool>.Broadcast(Clicks.gameObject, "PauseWorld", ref Paused);
		Input.SetMouse(new Vector3(512, 384, 0), false);
		Input.SetMouse(new Vector3(512, 384, 0), true);
		Engine.Frame();
		Assert.Empty(Sent);

		Paused = false;
		Messenger<bool>.Broadcast(Clicks.gameObject, "PauseWorld", ref Paused);
		// With m_SignalRadius set, a click sends the radius form. The point 768,576 is 256 and 192
		// pixels from the centre, so it lands 256*20/384 ≈ 13.3 along x and 192*20/384 = 10 along
		// z.
		Clicks.m_SignalRadius = 4.0f;
		Input.SetMouse(new Vector3(768, 576, 0), false);
		Input.SetMouse(new Vector3(768, 576, 0), true);
		Engine.Frame();
		Input.SetMouse(new Vector3(768, 576, 0), false);
		Assert.Equal(new[] { "512 (13.3, 0.0, 10.0) within 4" }, Sent);
	}

	[Fact]
	public void AGestureFollowsTheFingerOnTheGroundThenSendsItsPathAndFades()
	{
		TopDown();
		List<string> Sent = new List<string>();
		GameObject Listener = new GameObject("Listener");
		Messenger<LayerMask, Vector3, List<Vector3>, float>.AddListener(Listener, "SetNavMeshAgentsInLayersDestinationsIfWithinRadius",
			(ref LayerMask Layers, ref Vector3 Begin, ref List<Vector3> Path, ref float Radius) => Sent.Add(Begin + " " + string.Join(" ", Path) + " within " + Radius));
		// Builds the gesture prefab: a child marker shown at the gesture's start, a line renderer,
		// size 4 and an automatic end after 1 s.
		Gesture Prefab = Engine.Prefab(() =>
		{
			GameObject Made = new GameObject("Gesture");
			GameObject Marker = new GameObject("Marker");
			Marker.transform.parent = Made.transform;
			Gesture Added = Made.AddComponent<Gesture>();
			Added.m_BeginMarker = Marker;
			Added.m_LineRenderer = Made.AddComponent<LineRenderer>();
			Added.m_Size = 4.0f;
			Added.m_AutoEndTime = 1.0f;
			return Made;
		}).GetComponent<Gesture>();
		GestureInputManager Gestures = Make<GestureInputManager>("Gestures", G => { G.m_GesturePrefab = Prefab; G.m_InputCollisionLayerMask = 1 << 8; });
		// A manager set up with no gesture prefab only prints the error checked below.
		Make<GestureInputManager>("NoGestures", G => { });
		Engine.Frame();
		Assert.Contains("Error: NoGestures: No gesture prefab!  Gesture input will be disabled!", Printed);
		GameObject Marker = Engine.Objects.Single(O => O.name == "Marker");

		// Moving to 532 gives x ≈ 1.0 (20 px × 20/384) and 640 gives ≈ 6.7. Only 6.7 reaches the
		// sent path while m_IncludePointsInsideAOE is off, and the radius sent is 2 for an m_Size
		// of 4.
		FingerGestures.FingerDown(new Vector2(512, 384));
		Assert.True(Marker.active);
		FingerGestures.FingerMove(new Vector2(532, 384));
		FingerGestures.FingerMove(new Vector2(640, 384));
		FingerGestures.FingerUp(new Vector2(640, 384));
		Assert.Equal(new[] { "(0.0, 0.0, 0.0) (6.7, 0.0, 0.0) within 2" }, Sent);
		// The marker is still shown 0.5 s after the gesture ends but is gone by 1.1 s, and by then
		// the gesture holds no path points.
		Engine.Run(0.5f);
		Assert.True(Marker.active);
		Engine.Run(0.6f);
		Assert.False(Marker.active);
		Assert.Empty(Marker.transform.parent.GetComponent<Gesture>().GetPathPoints());

		// With points inside the area included, the second message keeps the 1.0 point. The move
		// to 512,1000 aims about 32 units along z, beyond the floor's 15, and adds no point.
		Gestures.GetComponentInChildren<Gesture>().m_IncludePointsInsideAOE = true;
		FingerGestures.FingerDown(new Vector2(512, 384));
		FingerGestures.FingerMove(new Vector2(532, 384));
		FingerGestures.FingerMove(new Vector2(512, 1000));
		FingerGestures.FingerDown(new Vector2(512, 384));
		Engine.Run(1.1f);
		bool Paused = true;
		Messenger<bool>.Broadcast(Gestures.gameObject, "PauseWorld", ref Paused);
		FingerGestures.FingerDown(new Vector2(512, 384));
		FingerGestures.FingerUp(new Vector2(512, 384));
		Assert.Equal(new[] { "(0.0, 0.0, 0.0) (6.7, 0.0, 0.0) within 2", "(0.0, 0.0, 0.0) (1.0, 0.0, 0.0) within 2", "(0.0, 0.0, 0.0)  within 2" }, Sent);
	}

	/// <summary>
	/// Records the OnTap and OnLongPress calls that reach its object, separately from the events
	/// the TB components raise.
	/// </summary>
	private class Receiver : MonoBehaviour
	{
		public List<string> m_Heard = new List<string>();

		public void OnTap(TBTap Tapped)
		{
			m_Heard.Add("tap " + Tapped.FingerIndex + " " + Tapped.FingerPos);
		}

		public void OnLongPress(TBLongPress Pressed)
		{
			m_Heard.Add("long press " + Pressed.FingerPos);
		}
	}

	[Fact]
	public void TapsAndLongPressesReachTheObjectUnderTheFinger()
	{
		TopDown();
		GameObject Target = new GameObject("Target");
		Target.transform.position = new Vector3(0, 1, 0);
		Target.AddComponent<SphereCollider>().radius = 2.0f;
		Receiver Heard = Target.AddComponent<Receiver>();
		int Raised = 0;
		Target.AddComponent<TBTap>().OnTap += Tapped => Raised++;
		Target.AddComponent<TBLongPress>().OnLongPress += Pressed => Raised++;
		// Only the first tap and the press held for 1.1 s count. The tap at 900,100 lands about 20
		// units right and 15 along -z, outside the sphere of radius 2. The press that moves to 600
		// before lifting yields nothing. Each TB event also fires once, so Raised reaches 2.
		FingerGestures.FingerDown(new Vector2(512, 384));
		FingerGestures.FingerUp(new Vector2(512, 384));
		FingerGestures.FingerDown(new Vector2(512, 384));
		Engine.Run(1.1f);
		FingerGestures.FingerUp(new Vector2(512, 384));
		FingerGestures.FingerDown(new Vector2(900, 100));
		FingerGestures.FingerUp(new Vector2(900, 100));
		FingerGestures.FingerDown(new Vector2(512, 384));
		FingerGestures.FingerMove(new Vector2(600, 384));
		FingerGestures.FingerUp(new Vector2(512, 384));
		Assert.Equal(new[] { "tap 0 (512.0, 384.0)", "long press (512.0, 384.0)" }, Heard.m_Heard);
		Assert.Equal(2, Raised);
	}

	[Fact]
	public void MoveToFingerKeepsItsObjectUnderTheFingerAtItsDistanceFromTheCamera()
	{
		// The camera looks along +z from z -50 without rotation, so screen up is +y. The follower
		// is 40 units in front of it, and 768,576 maps to x 256*20/384 = 40/3 and y 10 at that
		// depth, with z unchanged.
		GameObject Eye = new GameObject("Eye");
		Eye.tag = "MainCamera";
		Eye.transform.position = new Vector3(0, 0, -50);
		Eye.AddComponent<Camera>().orthographicSize = 20.0f;
		GameObject Follower = new GameObject("Follower");
		Follower.transform.position = new Vector3(3, 3, -10);
		Follower.AddComponent<MoveToFinger>();
		Vector3 UnderTheFinger = new Vector3(40.0f / 3.0f, 10, -10);
		FingerGestures.FingerDown(new Vector2(768, 576));
		Assert.Equal(UnderTheFinger, Follower.transform.position);
		// Once MoveToFinger is disabled, the next touch leaves the follower where it is.
		Follower.GetComponent<MoveToFinger>().enabled = false;
		FingerGestures.FingerDown(new Vector2(512, 384));
		Assert.Equal(UnderTheFinger, Follower.transform.position);
	}
}
