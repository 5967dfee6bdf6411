/*
 * Clones the bone animation template once, parents it under parentTx and resets its local position
 * and scale so it sits at the parent's origin.
 */
using UnityEngine;

public class AttachSmoothMovesAnim : MonoBehaviour {
	
	public SmoothMoves.BoneAnimation boneAnimationTemplate;
	public Transform parentTx;
	
	[HideInInspector, SerializeField] 
	protected SmoothMoves.BoneAnimation boneAnim;
	
	protected virtual void Awake() {
		CreateBoneAnim();
	}
	
	public void CreateBoneAnim() {
		// Because boneAnim is serialized, a clone already assigned is kept and no second copy is
		// made.
		if(boneAnim == null) {
			boneAnim = GameObject.Instantiate(boneAnimationTemplate) as SmoothMoves.BoneAnimation;
			boneAnim.transform.parent = parentTx;
			boneAnim.transform.localPosition = Vector3.zero;
			boneAnim.transform.localScale = Vector3.one;
		}
	}
}
