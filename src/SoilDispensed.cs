/*
 * A board cell object that starts as steaming soil and can grow into a shrub, then play grow,
 * level-complete and negative-feedback animations. Initialisation registers it with the nearest
 * cell and sets its depth from that cell's row. Initialisation and reset both return it to the
 * soil texture and idle frame, and reset also removes it from its cell. Each animation runs as a
 * coroutine that holds isAnimating while the bone animation plays, and ForceStopAnimations cancels
 * them. A negative-feedback request that cannot start yet is queued, and the grow coroutine
 * replays it when it ends.
 */
using System.Collections;
using UnityEngine;
using SmoothMoves;

public class SoilDispensed : CellObject
{
	public SmoothMoves.Sprite shrubSprite;
	public ParticleSystem[] soilSteamParticles;
	public ParticleSystem[] leafParticles;
	public PlaySound soundToPlayOnGrowth;
	public string levelCompleteAnim = "ShrubLevelComplete";
	public string idleFrame = "IdleFrame";

	private BoneAnimation boneAnimation;
	private Cell cell;
	public string shrubGrowAnim = "ShrubGrow";
	public string shrubIdleAnim = "ShrubIdle";
	public string shrubLevelCompleteAnim = "ShrubLevelComplete";
	public string negativeAnim = "ShrubNegative";
	public string soilTextureName = "Bonsoi_soil";
	public string shrubTextureName = "Bonsoi_shrub";
	private bool isShowingShrub = false;
	private bool isAnimating = false;
	private bool negativeFeedbackQueued = false;
	/// <summary>
	/// Depth of the animation container is zBase + row * zFactor, e.g. row 5 gives -110 + 5 * 0.2 =
	/// -109.
	/// </summary>
	private float zBase = -110;
	private float zFactor = 0.2f;

	/// <summary>
	/// shrubType falls in [0, numShrubTypes) and is appended to animation names, so type 1 plays
	/// "ShrubGrow1".
	/// </summary>
	private static int numShrubTypes = 2;
	private int shrubType;

	public bool IsAnimating
	{
		get { return isAnimating; }
	}
	
	public override CellObject.SavedState GetSavedState()
	{
		return new CellObject.SavedState( this );
	}
	
	public override void RestoreSavedState(CellObject.SavedState state)
	{
		// Only the growth sound is interrupted; nothing is read back from the saved state.
		soundToPlayOnGrowth.Interrupt();
	}

	public override void Crush()
	{
		Debug.LogError("SoilDispensed cannot be crushed!");
	}

	public override void Hide()
	{
		Debug.LogError("SoilDispensed cannot be hidden!");
	}

	public override CellObjectType type
	{
		get { return CellObjectType.SoilDispensed; }
	}

	public override CellDirection PushDirection
	{
		get
		{
			return CellDirection.Invalid;
		}
	}

	public override int Height
	{
		get
		{
			return -1;
		}
		set
		{
			Debug.LogError("SoilDispensed does not have height!");
		}
	}

	public override bool Crushed
	{
		get
		{
			return false;
		}
	}

	public override bool IsHidden
	{
		get
		{
			return false;
		}
	}

	protected override void DoInitialisation()
	{
		isShowingShrub = false;
		negativeFeedbackQueued = false;

		shrubSprite.SetTextureGUID( shrubSprite.atlas.GetTextureGUIDFromName( soilTextureName ) );

		cell = GetClosestCell();

		cell.AddCellObject( this );

		// Must run after cell is assigned, because it reads cell.row; it also fetches
		// boneAnimation, which the next two lines need.
		SetupZPos();

		ForceStopAnimations();
		boneAnimation.Play( idleFrame );

		// The integer overload excludes the maximum, so this yields 0 or 1.
		shrubType = Random.Range( 0, numShrubTypes );

		foreach (ParticleSystem p in soilSteamParticles)
		{
			p.Play();
		}
	}

	private void SetupZPos()
	{
		boneAnimation = GetComponentInChildren<BoneAnimation>();

		var animContainerPos = boneAnimation.transform.parent.localPosition;
		animContainerPos.z = zBase + cell.row * zFactor;
		boneAnimation.transform.parent.localPosition = animContainerPos;
	}

	public void SetAnimContainerWorldZPos(float animContainerWorldZPos)
	{
		var animContainerPos = boneAnimation.transform.parent.position;
		animContainerPos.z = animContainerWorldZPos;
		boneAnimation.transform.parent.position = animContainerPos;
	}

	protected override void DoReset()
	{
		isShowingShrub = false;
		negativeFeedbackQueued = false;

		ForceStopAnimations();
		boneAnimation.Play( idleFrame );
		shrubSprite.SetTextureGUID( shrubSprite.atlas.GetTextureGUIDFromName( soilTextureName ) );

		if ( cell != null && cell.Contains( this ) )
		{
			cell.RemoveCellObject( this );
		}
	}

	/// <summary>
	/// Coroutines are stopped only when something is flagged as animating, but a queued negative
	/// feedback is always dropped.
	/// </summary>
	private void ForceStopAnimations()
	{
		if ( IsAnimating )
		{
			StopAllCoroutines();
			boneAnimation.Stop();
			isAnimating = false;
		}
		negativeFeedbackQueued = false;
	}

	public void CoverSoil()
	{
		foreach ( ParticleSystem p in soilSteamParticles )
		{
			p.Stop();
		}
	}

	/// <summary>
	/// Ignored while the shrub is already shown or growing, since GrowAnim sets isShowingShrub at
	/// its start.
	/// </summary>
	public void ShowShrub()
	{
		if ( !isShowingShrub )
		{
			CoverSoil();
			ForceStopAnimations();
			StartCoroutine( GrowAnim() );
		}
	}

	public void HideShrub()
	{
		ForceStopAnimations();
		isShowingShrub = false;
		boneAnimation.Play( idleFrame );

		foreach ( ParticleSystem p in soilSteamParticles )
		{
			p.Play();
		}
	}

	public void PlayLevelCompleteAnimation()
	{
		if ( boneAnimation == null )
		{
			return;
		}

		// Requests made during another animation are dropped, not queued.
		if ( !isAnimating )
		{
			StartCoroutine( LevelCompleteAnim() );
		}
	}

	IEnumerator LevelCompleteAnim()
	{
		isAnimating = true;

		boneAnimation.Play( levelCompleteAnim + shrubType );

		while ( boneAnimation.isPlaying )
		{
			yield return new WaitForEndOfFrame();
		}

		isAnimating = false;
	}

	/// <summary>
	/// The delay uses Time.deltaTime summed per frame, so it takes at least 0.4 seconds of game
	/// time. Leaf particles fire 0.2 seconds into the grow animation, and only if it is still
	/// playing.
	/// </summary>
	IEnumerator GrowAnim()
	{
		isAnimating = true;
		isShowingShrub = true;

		soundToPlayOnGrowth.Play();
		
		// Short delay before showing shrub
		float timeToShowShrub = 0;
		float showShrubDelay = 0.4f;
		while ( timeToShowShrub < showShrubDelay )
		{
			timeToShowShrub += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		boneAnimation.Play( shrubGrowAnim + shrubType );

		// Play leaf burst particles as plant grows
		float timeToPlayLeafParticles = 0;
		float playLeafParticlesDelay = 0.2f;
		while ( boneAnimation.isPlaying && timeToPlayLeafParticles < playLeafParticlesDelay )
		{
			timeToPlayLeafParticles += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}

		if ( boneAnimation.isPlaying )
		{
			foreach ( var ps in leafParticles )
			{
				ps.Play();
			}
		}

		while ( boneAnimation.isPlaying )
		{
			yield return new WaitForEndOfFrame();
		}

		isAnimating = false;
		// At this point isAnimating is false and isShowingShrub is true, so the queued feedback
		// starts at once.
		if ( negativeFeedbackQueued )
		{
			PlayNegativeFeedbackAnimation();
		}
	}

	public void PlayNegativeFeedbackAnimation()
	{
		// Feedback plays only on a shown, idle shrub; otherwise it is remembered until GrowAnim
		// finishes.
		if ( isShowingShrub && !isAnimating )
		{
			negativeFeedbackQueued = false;
			StopCoroutine( "NegativeFeedbackAnim" );
			StartCoroutine( NegativeFeedbackAnim() );
		}
		else
		{
			negativeFeedbackQueued = true;
		}
	}

	IEnumerator NegativeFeedbackAnim()
	{
		isAnimating = true;

		boneAnimation.Play( negativeAnim + shrubType );

		while ( boneAnimation.isPlaying )
		{
			yield return new WaitForEndOfFrame();
		}

		isAnimating = false;
	}
}
