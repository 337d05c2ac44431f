/*
 * Checks movement in the world built by World: a click answered by a straight walk, a waypoint
 * path or nothing, direction keys, falling off an edge, footsteps by foot and ground, the camera
 * following the player or held in a zone, and an NPC walking its round. Most tests enter the world
 * through Host, drive input with Input or ClickAt, and run frames until the player stops or a time
 * limit ends. The last two tests call BuildPath and PathFinder directly.
 */
using System;
using UnityEngine;
using Xunit;

// Walking the world: click-to-move on waypoints, keys, grounding, footsteps, camera, NPC rounds.
public class WalkingTests
{
	// Ground, a low wall in front of the player, a tower behind it, a waypoint chain round the
	// wall's right end (nodes 0..3), an NPC with its round (nodes 4, 5), a camera zone on the left
	// and grass on the right.
	private static GameObject npc;

	/// <summary>
	/// Sets npc on each build, so the NPC test reads the object from the world it just entered.
	/// </summary>
	private static void World()
	{
		StartScene.Ground(Vector3.zero, 40f, 40f);
		WorldScene.Box("Wall", new Vector3(0f, 0f, 5f), new Vector3(10f, 1f, 1f));
		WorldScene.Box("Tower", new Vector3(0f, 0f, 14f), new Vector3(2f, 3f, 2f));
		WorldScene.WayPoints(new Vector3(-1f, 0.5f, -2f), new Vector3(7.5f, 0.5f, 1f), new Vector3(7.5f, 0.5f, 9f), new Vector3(1f, 0.5f, 11f));
		GameObject[] round = WorldScene.WayPoints(new Vector3(-10f, 0.5f, -10f), new Vector3(-10f, 0.5f, 10f));
		WorldScene.Provider(null);
		npc = WorldScene.Live("Npc", o =>
		{
			o.tag = "InteractionController";
			o.transform.position = new Vector3(-12f, 0f, 0f);
			o.GetComponent<CapsuleCollider>().center = new Vector3(0f, 1f, 0f);
			// The NPC starts at (-12, 0, 0), off its round, which runs between (-10, 0.5, -10) and
			// (-10, 0.5, 10).
			o.GetComponent<MovementController>().roundWayPoints = round;
		}, typeof(Rigidbody), typeof(CapsuleCollider), typeof(Animator), typeof(PathPresetter), typeof(InteractionController), typeof(MovementController));
		WorldScene.Live("CameraZone", o =>
		{
			// Scaled 3 by 3 around (-4, 2), so a player stopped at (-4, 2) is inside the zone and
			// one at (3, 1) is not.
			Zone(o, new Vector3(-4f, 1f, 2f), new Vector3(3f, 2f, 3f));
			// The held view sits 20 above the zone, turned 90 degrees in x so it looks straight
			// down.
			o.GetComponent<CameraManipulator>().fixedPosition = new Vector3(-4f, 20f, 2f);
			o.GetComponent<CameraManipulator>().fixedRotationDegrees = new Vector3(90f, 0f, 0f);
		}, typeof(BoxCollider), typeof(CameraManipulator));
		WorldScene.Live("Grass", o =>
		{
			// The grass spans x 6 to 20 along the whole ground, so the click at (16, 3) ends on
			// it.
			Zone(o, new Vector3(13f, 1f, 0f), new Vector3(14f, 2f, 40f));
			o.tag = "TerrainSoundProvider";
			o.GetComponent<TerrainSoundProvider>().rightFootSounds = new AudioClip[] { AudioClip.Create("GrassRight", 0.2f) };
		}, typeof(BoxCollider), typeof(TerrainSoundProvider));
	}

	private static void Zone(GameObject zone, Vector3 position, Vector3 size)
	{
		zone.transform.position = position;
		zone.transform.localScale = size;
		zone.GetComponent<BoxCollider>().isTrigger = true;
	}

	// A left click where the main camera sees the point.
	private static void ClickAt(Vector3 point)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(point);
		Input.Click(screen.x, screen.y);
	}

	private static float Flat(Vector3 a, Vector3 b)
	{
		a.y = 0f;
		b.y = 0f;
		return Vector3.Distance(a, b);
	}

	private static int Count(string text, string part)
	{
		return text.Split(part).Length - 1;
	}

	// Walks to a clicked point and waits until the player has stopped there.
	private static void WalkTo(Host host, PlayerController player, Vector3 point)
	{
		ClickAt(point);
		host.Run(0.1f);
		// The marker disappears on arrival, and the speed check makes sure the player has also
		// stopped.
		Assert.True(host.RunUntil(() => Host.Find<TargetMarker>("TargetMarker") == null && player.GetComponent<Rigidbody>().velocity.magnitude < 0.1f));
	}

	[Theory]
	[InlineData(-4f, 0f, 2f, "straight validTarget = True", -4f, 2f)]
	[InlineData(0f, 0f, 9f, "path leads exactly to target", 0f, 9f)]
	[InlineData(0f, 3f, 14f, "path leads close to target", 1f, 11f)]
	public void ALeftClickWalksThePlayerStraightOrAlongTheWaypointsAndMarksTheTarget(float x, float y, float z, string way, float endX, float endZ)
	{
		using(Host host = new Host())
		{
			PlayerController player = host.Start().EnterWorld(World);
			host.Run(0.5f);
			// (-4, 0, 2) is walked straight. (0, 0, 9), behind the wall, is reached exactly along
			// the waypoints. (0, 3, 14), on the tower, is out of reach, so the marker and the walk
			// end at node 3, (1, 11).
			ClickAt(new Vector3(x, y, z));
			host.Run(0.1f);
			Assert.Contains(way, host.Log);
			Vector3 end = new Vector3(endX, 0f, endZ);
			Assert.Equal(0f, Flat(Host.Find<TargetMarker>("TargetMarker").transform.position, end), 2);
			Assert.True(host.RunUntil(() => Host.Find<TargetMarker>("TargetMarker") == null, 15f));
			host.Run(1f);
			// The player must end within 2.5 of the end on the ground plane, and stopped.
			Assert.InRange(Flat(player.transform.position, end), 0f, 2.5f);
			Assert.InRange(player.GetComponent<Rigidbody>().velocity.magnitude, 0f, 0.1f);
		}
	}

	[Fact]
	public void AClickOnNothingOnlySaysSo()
	{
		using(Host host = new Host())
		{
			PlayerController player = host.Start().EnterWorld(World);
			host.Run(0.5f);
			Vector3 before = player.transform.position;
			// A screen point where the test expects the click to hit nothing; the player must not
			// move.
			Input.Click(640f, 715f);
			host.Run(1f);
			Assert.Contains("Debug : PlayerController : clicked at nothing.", host.Log);
			Assert.Null(Host.Find<TargetMarker>("TargetMarker"));
			Assert.InRange(Flat(player.transform.position, before), 0f, 0.01f);
		}
	}

	[Fact]
	public void WithDirectionKeysTheAxesRunAndTurnThePlayer()
	{
		using(Host host = new Host())
		{
			host.Start().scene.playerModel.GetComponent<PlayerController>().hasDirectionKeys = true;
			PlayerController player = host.EnterWorld(World);
			host.Run(0.5f);
			// 0.2 s of full forward must put z between 1 and 4.5.
			Input.SetAxis("Vertical", 1f);
			host.Run(0.2f);
			Assert.InRange(player.transform.position.z, 1f, 4.5f);
			Input.SetAxis("Horizontal", 1f);
			host.Run(0.5f);
			// Adding full right turns the player until it faces almost along +x.
			Assert.InRange(player.transform.forward.x, 0.9f, 1f);
			Assert.True(player.transform.position.x > 2f);
		}
	}

	[Fact]
	public void ThePlayerFallsOffAnEdgeAndLandsOnTheGroundBelow()
	{
		using(Host host = new Host())
		{
			host.Start().scene.playerModel.GetComponent<PlayerController>().hasDirectionKeys = true;
			PlayerController player = host.EnterWorld(() =>
			{
				// A 6 by 6 ground with a wide box below it, where the player is expected to land
				// near y -8.
				StartScene.Ground(Vector3.zero, 6f, 6f);
				WorldScene.Box("Below", new Vector3(0f, -9f, 0f), new Vector3(100f, 1f, 100f));
			});
			Animator animator = player.GetComponent<Animator>();
			int touchingGround = host.scene.gameController.GetHashIDs().touchingGroundBool;
			Assert.True(player.StandingOnGround());
			Assert.True(animator.GetBool(touchingGround));
			// Landings are counted from their log lines before the fall, so exactly one new
			// landing is expected.
			int landings = Count(host.Log, "reacting to event trigger.");
			Input.SetAxis("Vertical", 1f);
			Assert.True(host.RunUntil(() => player.StandingOnGround() == false, 3f));
			Assert.True(host.RunUntil(() => animator.GetBool(touchingGround) == false, 1f));
			Input.SetAxis("Vertical", 0f);
			Assert.True(host.RunUntil(() => player.StandingOnGround() == true, 3f));
			// Precision 1 rounds both values to one decimal, so y must lie within about 0.05 of
			// -8.
			Assert.Equal(-8f, player.transform.position.y, 1);
			// Nothing pushes it down at the edge, so it keeps its run speed through the fall.
			Assert.True(player.transform.position.z > 20f);
			Assert.True(animator.GetBool(touchingGround));
			Assert.Equal(landings + 1, Count(host.Log, "reacting to event trigger."));
		}
	}

	[Fact]
	public void FootstepsSoundInTurnWhileThePlayerRunsAndTheGrassOnesOnGrass()
	{
		using(Host host = new Host())
		{
			PlayerController player = host.Start().EnterWorld(World);
			AudioSource[] feet = player.GetComponents<AudioSource>();
			// Index 0 plays right steps and index 1 left ones, as the clip names checked below
			// show.
			Func<bool> sounding = () => feet[0].isPlaying || feet[1].isPlaying;
			Assert.False(host.RunUntil(sounding, 1f));
			ClickAt(new Vector3(16f, 0f, 3f));
			// The steps alternate, right alone and then left alone, until the right foot plays the
			// grass clip once the player is on the grass.
			Assert.True(host.RunUntil(() => feet[0].isPlaying && feet[1].isPlaying == false, 1f));
			Assert.Equal("StepRight", feet[0].clip.name);
			Assert.True(host.RunUntil(() => feet[1].isPlaying && feet[0].isPlaying == false, 1f));
			Assert.Equal("StepLeft", feet[1].clip.name);
			Assert.True(host.RunUntil(() => feet[0].isPlaying && feet[0].clip.name == "GrassRight", 1f));
			Assert.True(host.RunUntil(() => player.GetComponent<Rigidbody>().velocity.magnitude < 0.1f));
			host.Run(0.2f);
			// After the player stops and 0.2 s of tail, no step plays for a whole second.
			Assert.False(host.RunUntil(sounding, 1f));
		}
	}

	[Fact]
	public void TheCameraFollowsThePlayerAndAZoneHoldsItWhileThePlayerIsInside()
	{
		using(Host host = new Host())
		{
			PlayerController player = host.Start().EnterWorld(World);
			Transform camera = Camera.main.transform;
			// The follow position is 8 behind the player along its facing and 6 up.
			Func<Vector3> behind = () => player.transform.position - 8f * player.transform.forward + new Vector3(0f, 6f, 0f);
			host.Run(0.5f);
			Assert.InRange(Vector3.Distance(camera.position, behind()), 0f, 0.1f);
			WalkTo(host, player, new Vector3(-4f, 0f, 2f));
			// Inside the zone the camera sits near (-4, 20, 2) and looks within 2 degrees of
			// straight down.
			Assert.InRange(Vector3.Distance(camera.position, new Vector3(-4f, 20f, 2f)), 0f, 0.5f);
			Assert.InRange(Vector3.Angle(camera.forward, Vector3.down), 0f, 2f);
			WalkTo(host, player, new Vector3(3f, 0f, 1f));
			host.Run(1f);
			Assert.InRange(Vector3.Distance(camera.position, behind()), 0f, 0.5f);
		}
	}

	[Fact]
	public void AnNpcWalksItsRoundOverTheWaypointsAndReportsArrival()
	{
		using(Host host = new Host())
		{
			host.Start().EnterWorld(World);
			MovementController mover = npc.GetComponent<MovementController>();
			Assert.True(mover.StandingOnGround());
			// First leg: a target is set, then cleared on arrival near (-10, 10), with the arrival
			// logged. The second leg goes back to (-10, -10).
			Assert.True(host.RunUntil(() => mover.HasTarget() == true, 3f));
			Assert.True(host.RunUntil(() => mover.HasTarget() == false, 5f));
			Assert.InRange(Flat(npc.transform.position, new Vector3(-10f, 0f, 10f)), 0f, 2.5f);
			Assert.Contains("Debug : GameController : reacting to subject arrival.", host.Log);
			Assert.True(host.RunUntil(() => mover.HasTarget() == true, 3f));
			Assert.True(host.RunUntil(() => mover.HasTarget() == false, 5f));
			Assert.InRange(Flat(npc.transform.position, new Vector3(-10f, 0f, -10f)), 0f, 2.5f);
		}
	}

	// BuildPath keeps from A*'s path only the nodes the walk needs: the last one reachable from the
	// start and the first one that reaches the end; short of the end it only gets closer, if asked.
	[Theory]
	[InlineData(0f, 9f, true, "1,2", true)]
	[InlineData(3f, 14f, true, "1,2,3", false)]
	[InlineData(3f, 14f, false, null, false)]
	public void BuildPathKeepsTheNodesTheWalkNeeds(float endY, float endZ, bool justGetCloser, string expected, bool expectedReached)
	{
		using(Host host = new Host())
		{
			PlayerController player = host.Start().EnterWorld(World);
			bool reached;
			// End (0, 0, 9) is reached through nodes 1 and 2. The tower top (0, 3, 14) is not
			// reached: the path runs on to node 3, or is null without justGetCloser.
			int[] path = host.scene.gameController.BuildPath(player.GetComponent<PathPresetter>(), player.transform.position, new Vector3(0f, endY, endZ), 0f, justGetCloser, out reached);
			Assert.Equal(expected, path == null ? null : string.Join(",", path));
			Assert.Equal(expectedReached, reached);
		}
	}

	// A* over connections (costs are the distances) or over costs alone; a node with no edge has
	// no path, nor does a start equal to the target.
	[Theory]
	[InlineData(false, "0,2,3")]
	[InlineData(true, "0,1,3")]
	public void PathFinderFindsTheCheapestPathOrNone(bool byCosts, string expected)
	{
		// Node 4, at (20, 0, 0), gets no edge at all.
		Vector3[] nodes = { new Vector3(0f, 0f, 0f), new Vector3(5f, 0f, 8f), new Vector3(5f, 0f, -1f), new Vector3(10f, 0f, 0f), new Vector3(20f, 0f, 0f) };
		bool[][] connections = new bool[5][];
		float[][] costs = new float[5][];
		for(int i = 0; i < 5; i++)
		{
			connections[i] = new bool[5];
			// -1 marks an edge that is absent from the cost table.
			costs[i] = new float[] { -1f, -1f, -1f, -1f, -1f };
		}
		connections[0][1] = connections[1][3] = connections[0][2] = connections[2][3] = true;
		costs[0][1] = costs[1][3] = 10f;
		costs[0][2] = costs[2][3] = 50f;
		// By distance, 0-2-3 costs about 5.10 + 5.10 = 10.2 against 9.43 + 9.43 = 18.9 for 0-1-3.
		// By the cost table, 0-1-3 costs 10 + 10 = 20 against 50 + 50 = 100.
		PathFinder finder = byCosts == true ? new PathFinder(nodes, null, costs) : new PathFinder(nodes, connections);
		finder.FindPathAStar(0, 3);
		Assert.Equal(expected, string.Join(",", finder.GetPathBuiltCopy()));
		// The finder is reused, and each FindPathAStar replaces the path built by the call before
		// it.
		finder.FindPathAStar(0, 4);
		Assert.Null(finder.GetPathBuiltCopy());
		finder.FindPathAStar(3, 3);
		Assert.Null(finder.GetPathBuiltCopy());
	}
}
