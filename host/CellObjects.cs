// The cell object prefabs that the object cache pools (one per cell object type a level can hold), wired as their scripts read them.
using System;
using SmoothMoves;
using UnityEngine;

static class CellObjects
{
	/// <summary>
	/// The pieces are built first because each dispenser takes its piece as dispensedPrefab. Those
	/// same pieces are pooled too. The one DispenserBones animation serves as the display template
	/// for all three dispensers.
	/// </summary>
	public static ObjectCache.PooledItem[] Pools()
	{
		BoneAnimation displayBones = Make.Add<BoneAnimation>(Make.Prefab("DispenserBones"));
		LeapDispensed leap = Piece<LeapDispensed>("LeapDispensed");
		leap.postFilledParticles = Particles(leap.gameObject, "Filled Particles");
		leap.onCrushedParticles = Particles(leap.gameObject, "Crushed Particles");
		Dispensed fire = Piece<DispensedFireWall>("FireWallDispensed");
		Dispensed tractor = Piece<DispensedTractorWall>("TractorWallDispensed");

		GameObject cellDisplay = Make.Prefab("CellDisplay");
		// The markers exist before MarkCellAsUsed is added so that its setup lambda can assign
		// them.
		Sprite positive = Make.Child<Sprite>(cellDisplay, "Positive Marker"), negative = Make.Child<Sprite>(cellDisplay, "Negative Marker");
		Make.Add<MarkCellAsUsed>(cellDisplay, m => { m.positiveMarker = positive; m.negativeMarker = negative; });

		GameObject arrow = Make.Prefab("DirectionalBlock");
		Make.Add<MeshRenderer>(Make.Child(arrow, "Arrow")).gameObject.AddComponent<ArrowScroll>();

		GameObject portal = Make.Prefab("PortalBlock");
		Sprite portalSprite = Make.Child<Sprite>(portal, "Sprite");

		GameObject soil = Make.Prefab("SoilDispensed");
		Make.Child<BoneAnimation>(Make.Child(soil, "Anim"), "Bones");
		// The shrub sprite gets a fresh, empty TextureAtlas created at run time.
		Sprite shrub = Make.Child<Sprite>(soil, "Shrub", s => s.atlas = ScriptableObject.CreateInstance<TextureAtlas>());

		return new[] {
			Pool(Make.Add<CellDisplay>(cellDisplay)),
			Pool(Holder<LeapingDispensedGroup>("LeapDispenser", CellObjectType.LeapDispenser, leap, displayBones, g => g.soundToPlayWhenComplete = Make.Sound(g.gameObject, "leap complete"))),
			Pool(Holder<FireWallDispensedGroup>("FireWallDispenser", CellObjectType.FireWallDispenser, fire, displayBones, SlidingNoise)),
			Pool(Holder<TractorWallDispensedGroup>("TractorWallDispenser", CellObjectType.TractorWallDispenser, tractor, displayBones, SlidingNoise)),
			Pool(leap), Pool(fire), Pool(tractor),
			Pool(Make.Add<DirectionalBlock>(arrow)),
			Pool(Make.Add<PortalBlock>(portal, p => p.sprite = portalSprite)),
			Pool(Make.Add<SoilDispensed>(soil, s => {
				s.shrubSprite = shrub;
				s.soilSteamParticles = new[] { Particles(soil, "Steam Particles") };
				s.leafParticles = new[] { Particles(soil, "Leaf Particles") };
				s.soundToPlayOnGrowth = Make.Sound(soil, "shrub growth");
			})),
		};
	}

	/// <summary>The looping sound of a sliding wall (GroupSlidingNoise beside the group).</summary>
	static void SlidingNoise(DispensedGroup group)
	{
		// Passed as wireGroup for the fire and tractor dispensers. It adds a child "Sound
		// sliding", gives that child's AudioSource a clip named "wall sliding", and points the
		// group's GroupSlidingNoise at it.
		PlayLoopingSound sound = Make.Child<PlayLoopingSound>(group.gameObject, "Sound sliding");
		sound.GetComponent<AudioSource>().clip = new AudioClip { name = "wall sliding" };
		Make.Add<GroupSlidingNoise>(group.gameObject, n => n.slidingSound = sound);
	}

	static ObjectCache.PooledItem Pool(CellObject template)
	{
		ObjectCache.PooledItem pool = new ObjectCache.PooledItem();
		// The pool's resourceName is the template object's name, e.g. "LeapDispensed". The
		// template is set through Make.Set by the field name "_template".
		pool.resourceName = template.name;
		Make.Set(pool, "_template", template);
		return pool;
	}

	static ParticleSystem Particles(GameObject parent, string name)
	{
		ParticleSystem particles = Make.Child<ParticleSystem>(parent, name);
		// The renderer goes on the same object as the particle system.
		particles.gameObject.AddComponent<ParticleSystemRenderer>();
		return particles;
	}

	/// <summary>A dispensed piece: its animation rig in a container child ("Anim", which shows the piece's crush as it comes and
	/// goes: DisableWhenDispensedCrushed), z snapping and its sounds.</summary>
	static T Piece<T>(string name) where T : Dispensed
	{
		// Sound names come from the prefab name, e.g. "FireWallDispensed land" and
		// "FireWallDispensed crushed".
		GameObject go = Make.Prefab(name);
		GameObject anim = Make.Child(go, "Anim");
		Make.Child<BoneAnimation>(anim, "Bones");
		Make.Add<DisableWhenDispensedCrushed>(anim);
		Make.Add<SnapToZ>(go);
		return Make.Add<T>(go, d => {
			d.soundToPlayOnLand = Make.Sound(go, name + " land");
			d.soundToPlayWhenCrushed = Make.Sound(go, name + " crushed");
		});
	}

	/// <summary>A dispenser: the group that moves its pieces, touch feedback and its animated display.</summary>
	static Dispenser Holder<TGroup>(string name, CellObjectType type, Dispensed piece, BoneAnimation bones, Action<TGroup> wireGroup) where TGroup : DispensedGroup
	{
		GameObject go = Make.Prefab(name);
		// The Display child's transform becomes the animated display's parentTx.
		Transform display = Make.Child(go, "Display").transform;
		Dispenser dispenser = Make.Add<Dispenser>(go, d => {
			d.dispenserType = type;
			d.dispensedPrefab = piece.gameObject;
			d.soundToPlayOnTouch = Make.Sound(go, name + " touch");
			d.soundToPlayOnRelease = Make.Sound(go, name + " release");
		});
		// TGroup is inferred from wireGroup, so this adds the requested group component and runs
		// its setup. For leap dispensers that setup sets soundToPlayWhenComplete.
		Make.Add(go, wireGroup);
		Make.Add<StackFeedback>(go, s => s.negativeSound = Make.Sound(go, "negative swipe"));
		Make.Add<DispenserDisplayAnimated>(go, a => { a.boneAnimationTemplate = bones; a.parentTx = display; });
		return dispenser;
	}
}
