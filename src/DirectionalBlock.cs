/*
 * Board block that pushes sliding objects in one set direction and shows that direction with a
 * child arrow. SetPushDirection needs to run before initialisation, because DoInitialisation reads
 * it when it registers the block with its nearest cell and turns the ArrowScroll. DoReset stops
 * coroutines and undoes the cell registration. Crushing, hiding and height are not supported, and
 * those calls only log errors.
 */
using UnityEngine;

public class DirectionalBlock : CellObject {

	public override CellDirection PushDirection
	{
		get { return pushDirection; }
	}

	public override int Height { 
		get { 
			Debug.LogError( "Directional Block does not have height" );
			return -1; 
		} 

		set { 
			Debug.LogError( "Directional Block does not have height" );
		}
	}

	public void SetPushDirection( CellDirection pushDirection )
	{
		this.pushDirection = pushDirection;
	}

	public override CellObjectType type {
		
		get { return CellObjectType.DirectionalBlock; }
	}

	public override bool Crushed
	{
		get {
			return false;
		}
	}

	
	public override void Crush()
	{
		if( Debug.isDebugBuild )
		{
			Debug.LogError( "Crushing an item that cannot be crushed!" );
		}
	}

	
	public override bool IsHidden
	{
		get { return false; }
	}

	public override void Hide()
	{
		if( Debug.isDebugBuild )
		{
			Debug.LogError( "Hiding an item that cannot be hidden!" );
		}
	}

	public override SavedState GetSavedState()
	{
		return new SavedState( this );
	}

	public override void RestoreSavedState (SavedState state)
	{
		//We will appear back in the same position, so there is no need to do anything.        
	}

	protected override void DoReset ()
	{
		StopAllCoroutines();

		// The block is removed only while the cell still holds it, so a reset before
		// initialisation (cell null) or after another removal does nothing.
		if( cell != null && cell.Contains(this) )
		{
			cell.RemoveCellObject( this );
		}
	}

	protected override void DoInitialisation ()
	{
		cell = GetClosestCell();
		cell.AddCellObject(this);

		arrowScroll = GetComponentInChildren<ArrowScroll>();

		// Down is the arrow's unrotated pose, and Right, Up and Left turn it 90, 180 and -90
		// degrees about z. Any other direction leaves the rotation unchanged.
		switch( pushDirection )
		{
		case CellDirection.Right:
			arrowScroll.transform.localRotation = Quaternion.Euler( new Vector3(0,0,90) );
			break;
		case CellDirection.Up:
			arrowScroll.transform.localRotation = Quaternion.Euler( new Vector3(0,0,180) );
			break;
		case CellDirection.Left:
			arrowScroll.transform.localRotation = Quaternion.Euler( new Vector3(0,0,-90) );
			break;
		case CellDirection.Down:
			arrowScroll.transform.localRotation = Quaternion.Euler( new Vector3(0,0,0) );
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// This needs DoInitialisation to have found the ArrowScroll child, because arrowScroll is null
	/// until then.
	/// </summary>
	public void StartScrolling()
	{
		arrowScroll.StartScrolling();
	}


	private CellDirection pushDirection;
	private Cell cell;
	private ArrowScroll arrowScroll;
}
