/*
 * Drives a Host through world scenes and checks distance culling, the shader animators, fairy dust
 * billboards, rotation, the delayed animation start and the target marker rings. Each test starts
 * the host, builds its objects in the EnterWorld callback, advances simulated time with Run, then
 * asserts on renderers, materials and live objects. Floor gives every scene the same ground, a
 * common culling distance of 12 and two waypoints. Cullable parents a "Leaves" renderer under a
 * tagged culler, so the assertions read the child's renderer while the parent does the culling.
 */
using UnityEngine;
using Xunit;

// Distance culling and the visual effects, in a world scene.
public class EffectTests
{
	static void Floor()
	{
		StartScene.Ground(Vector3.zero, 80f, 80f);
		// Every culler that sets no special distance of its own falls back on this 12.
		WorldScene.Provider(p => p.GetComponent<CameraPropertySetProvider>().commonCullingDistance = 12f);
		WorldScene.WayPoints(new Vector3(0f, 1f, 0f), new Vector3(0f, 1f, 8f));
	}

	// A cullable object at the given place with one renderer on a child.
	static Renderer Cullable(string name, Vector3 at, System.Type culler, System.Action<GameObject> configure)
	{
		// The leaves are created first so the culler's callback can parent them; SetParent with
		// false keeps their local placement, so they sit at the culler's position.
		GameObject leaves = WorldScene.Live(name + "Leaves", l => l.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Leaves")), typeof(MeshRenderer), typeof(BoxCollider));
		WorldScene.Live(name, c =>
		{
			c.tag = "DistanceCullingController";
			c.transform.position = at;
			leaves.transform.SetParent(c.transform, false);
			((DistanceCullingController)c.GetComponent(culler)).fromAvatar = true;
			if(configure != null) configure(c);
		}, culler);
		return leaves.GetComponent<MeshRenderer>();
	}

	[Fact]
	public void ACullerHidesItsRenderersBeyondItsDistanceFromThePlayerAndShowsThemWithin()
	{
		using(Host host = new Host())
		{
			host.Start();
			Renderer tree = null;
			PlayerController player = host.EnterWorld(() =>
			{
				Floor();
				// The special distance of 8 replaces the common 12 for this tree.
				tree = Cullable("Tree", new Vector3(0f, 0f, 20f), typeof(DistanceCullingController), c => c.GetComponent<DistanceCullingController>().specialCullingDistance = 8f);
			});
			host.Run(0.1f);
			Assert.False(tree.enabled);
			player.transform.position = new Vector3(0f, 0.1f, 14f);
			host.Run(0.1f);
			Assert.True(tree.enabled);
			// At z 11 the tree is 9 away: within the common 12 but beyond its own 8, so hiding it
			// here shows the special distance is the one applied.
			player.transform.position = new Vector3(0f, 0.1f, 11f);
			host.Run(0.1f);
			Assert.False(tree.enabled);
		}
	}

	[Fact]
	public void AFullCullerFadesOutThroughItsCulledMaterialAndFadesBackToItsOwn()
	{
		using(Host host = new Host())
		{
			host.Start();
			Renderer bush = null;
			Material culled = new Material(Shader.Find("Fading"));
			PlayerController player = host.EnterWorld(() =>
			{
				Floor();
				// No special distance, so this bush uses the common 12.
				bush = Cullable("Bush", new Vector3(0f, 0f, 20f), typeof(DistanceCullingFullController), c => c.GetComponent<DistanceCullingFullController>().culledMaterials = new Material[] { culled });
			});
			// Far from the start: faded out and switched off.
			Assert.False(bush.enabled);
			Assert.False(bush.GetComponent<Collider>().enabled);
			// These hold straight after EnterWorld, with no Run in between.
			Assert.Same(culled, bush.material);

			// At z 10 the bush is 10 away, inside 12, so it fades in. After 0.4 s its alpha is
			// partway, and after 1 s in total it is back on its own "Leaves" material.
			player.transform.position = new Vector3(0f, 0.1f, 10f);
			host.Run(0.4f);
			Assert.True(bush.enabled);
			Assert.True(bush.GetComponent<Collider>().enabled);
			Assert.InRange(bush.material.color.a, 0.3f, 0.7f);
			host.Run(0.6f);
			Assert.NotSame(culled, bush.material);
			Assert.Equal("Leaves", bush.material.shader.name);

			// At z 0 the bush is 20 away, so it fades out through the culled material and is then
			// switched off.
			player.transform.position = new Vector3(0f, 0.1f, 0f);
			host.Run(0.4f);
			Assert.Same(culled, bush.material);
			Assert.InRange(bush.material.color.a, 0.3f, 0.7f);
			host.Run(0.6f);
			Assert.False(bush.enabled);
		}
	}

	// An effect object with a renderer whose material starts with the given values.
	static T Effect<T>(string name, System.Action<Material> values, System.Action<T> configure) where T : Component
	{
		GameObject effect = WorldScene.Live(name, e =>
		{
			// The shader is looked up by the object's name, and the values go onto the material
			// before it is assigned.
			Material material = new Material(Shader.Find(name));
			values(material);
			e.GetComponent<MeshRenderer>().sharedMaterial = material;
			configure(e.GetComponent<T>());
		}, typeof(MeshRenderer), typeof(T));
		return effect.GetComponent<T>();
	}

	[Fact]
	public void TheShaderAnimatorsWriteTheirValuesEachFrame()
	{
		using(Host host = new Host())
		{
			host.Start();
			host.EnterWorld(Floor);
			Material water = Effect<ShaderAnimatorWater>("Water", m => { }, w => w.waveFrontSpeed = 0.5f).GetComponent<Renderer>().material;
			Material vision = Effect<ShaderAnimatorDoubleVision>("Vision", m => m.SetFloat("_LeftSeparation", 0.9f), v => { v.leftSeparationSpeed = 0.3f; v.rightSeparationSpeed = -0.6f; }).GetComponent<Renderer>().material;
			Material circle = Effect<ShaderAnimatorCircleWave>("Circle", m => m.SetFloat("_WaveLength", 1f), c => { c.maxTotalWaves = 1; c.waveFrontSpeed = 2f; }).GetComponent<Renderer>().material;
			Material rim = Effect<ShaderAnimatorRim>("Rim", m => m.SetColor("_RimColor", new Color(1f, 0.5f, 0f, 1f)), r => { r.rimGlowSpeed = 1f; r.rimDarkDuration = 0.5f; }).GetComponent<Renderer>().material;

			// Water at 0.5 per second gives 0.25 after 0.5 s on both axes. The circle at 2 per
			// second reaches 1, exactly its one wave length. The rim colour (1, 0.5, 0) has both
			// channels halved, to 0.5 and 0.25.
			host.Run(0.5f);
			Assert.Equal(0.25f, water.GetFloat("_WaveFrontX"), 2);
			Assert.Equal(0.25f, water.GetFloat("_WaveFrontY"), 2);
			Assert.Equal(0.05f, vision.GetFloat("_LeftSeparation"), 2);
			Assert.Equal(0.3f, vision.GetFloat("_RightSeparation"), 2);
			Assert.Equal(1f, circle.GetFloat("_WaveFront"), 2);
			Assert.Equal(0.5f, rim.GetColor("_RimColor").r, 2);
			Assert.Equal(0.25f, rim.GetColor("_RimColor").g, 2);

			// At 1.5 s in total the circle could have reached 3, but it stays within its one wave.
			host.Run(1f);
			// The circle wave is held within its one wave; the rim is out and dark until 1.5 s.
			Assert.InRange(circle.GetFloat("_WaveFront"), 1f, 2f);
			Assert.Equal(0f, rim.GetColor("_RimColor").r);
			host.Run(0.5f);
			Assert.InRange(rim.GetColor("_RimColor").r, 0.4f, 0.6f);
		}
	}

	[Fact]
	public void FairyDustSpawnsBillboardsFacingTheCameraThatRiseAndExpireBesideItsShine()
	{
		using(Host host = new Host())
		{
			host.Start();
			host.EnterWorld(Floor);
			GameObject dust = StartScene.Model("Dust", typeof(MeshFilter), typeof(MeshRenderer), typeof(BillboardController));
			dust.GetComponent<BillboardController>().dimensions = new Vector2(0.2f, 0.2f);
			dust.GetComponent<BillboardController>().billboardTexture = new Texture2D(2, 2);
			GameObject shine = StartScene.Model("Shine", typeof(MeshFilter), typeof(MeshRenderer), typeof(BillboardController));
			shine.GetComponent<BillboardController>().dimensions = new Vector2(1f, 1f);
			FairyDustController fairy = WorldScene.Live("Fairy", f =>
			{
				f.transform.position = new Vector3(4f, 1f, 4f);
				FairyDustController controller = f.GetComponent<FairyDustController>();
				controller.fairyDustParticleModel = dust;
				controller.fairyMainShineModel = shine;
				// A lifetime of 1 s and an interval of at most 0.2 s keep about ten particles
				// alive once spawning is steady.
				controller.particleLifetime = 1f;
				controller.particleMaximumInterval = 0.2f;
				controller.particleStartingSpeed = new Vector3(0f, 0.6f, 0f);
				controller.mainShineDistance = 0.5f;
			}, typeof(FairyDustController)).GetComponent<FairyDustController>();
			Vector3 toCamera = (Camera.main.transform.position - fairy.transform.position).normalized;

			host.Run(0.5f);
			// Instantiated copies carry the "(Clone)" suffix, which is how particles are told
			// apart from the model.
			GameObject[] particles = System.Array.FindAll(Engine.LiveObjects().ToArray(), o => o.name == "Dust(Clone)");
			Assert.Equal(5, particles.Length);
			GameObject first = particles[0];
			Assert.Equal(4, first.GetComponent<MeshFilter>().mesh.vertices.Length);
			// Dimensions of 0.2 give corners at plus and minus half, so the third vertex is (0.1,
			// 0.1, 0).
			Assert.Equal(new Vector3(0.1f, 0.1f, 0f), first.GetComponent<MeshFilter>().mesh.vertices[2]);
			Assert.True(Vector3.Distance(toCamera, first.transform.forward) < 0.01f);
			// Rising at 0.6 per second from y 1, the first particle is above 1.2 once it is older
			// than a third of a second.
			Assert.True(first.transform.position.y > 1.2f);
			GameObject shineObject = Engine.LiveObjects().Find(o => o.name == "Shine(Clone)");
			// The shine sits half a unit from the fairy on the side away from the camera.
			Assert.True(Vector3.Distance(fairy.transform.position - 0.5f * toCamera, shineObject.transform.position) < 0.01f);
			Assert.True(Vector3.Distance(toCamera, shineObject.transform.forward) < 0.01f);

			host.Run(1f);
			// Unity's overloaded equality makes a destroyed object compare equal to null, so this
			// checks that the first particle expired after its 1 s lifetime.
			Assert.True(first == null);
			Assert.InRange(Engine.LiveObjects().FindAll(o => o.name == "Dust(Clone)").Count, 9, 11);
		}
	}

	[Fact]
	public void RotationTheDelayedAnimationStartAndTheTargetMarkerRingsRun()
	{
		using(Host host = new Host())
		{
			host.Start();
			host.EnterWorld(Floor);
			Transform coin = WorldScene.Live("Coin", c => c.GetComponent<RotationController>().angleSpeeds = new Vector3(0f, 90f, 0f), typeof(RotationController)).transform;
			Animator flower = WorldScene.Live("Flower", f => f.GetComponent<AnimationStarter>().animationDelay = 0.5f, typeof(Animator), typeof(AnimationStarter)).GetComponent<Animator>();
			Vector3 screen = Camera.main.WorldToScreenPoint(new Vector3(6f, 0f, 10f));
			Input.Click(screen.x, screen.y);

			host.Run(0.1f);
			LineRenderer rings = Host.Find<LineRenderer>("TargetMarker");
			float inner = rings.positions[7].x;
			// The outer ring starts 2/3 beyond the inner one, and the inner ring grows 0.2 in 0.2
			// s.
			Assert.Equal(2f / 3f, rings.positions[0].x - inner, 2);
			host.Run(0.2f);
			Assert.Equal(inner + 0.2f, rings.positions[7].x, 2);
			Assert.False(flower.GetBool(Animator.StringToHash("Start")));
			// The delay of 0.5 s has passed at 0.6 s. By then the coin has turned 90 × 0.6 = 54
			// degrees.
			host.Run(0.3f);
			Assert.True(flower.GetBool(Animator.StringToHash("Start")));
			Assert.Equal(54f, coin.eulerAngles.y, 0);
			Assert.Equal(0.7f, rings.startColor.a, 2);
		}
	}
}
