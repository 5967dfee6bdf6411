/*
 * Animates arbitrary component fields from AnimationCurves, synced to a named clip on the same
 * GameObject's Animation. The data entries are serialized by type name, field name and child path.
 * Start resolves them to live component, field and widget references. A coroutine then, each fixed
 * step while the clip plays, evaluates every curve at the clip's normalized time and writes the
 * result by reflection, or to a UIWidget's alpha for the mColor.a case.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System;

[Serializable]
public class ScriptPropertyAnimationData
{
	public string typeName;
	public AnimationCurve curve;
	public string propertyName;
	public string path;

	/// <summary>
	/// These resolved references are not serialized and stay null until Start rebuilds them.
	/// </summary>
	[System.NonSerialized]
	public Component target;
	[System.NonSerialized]
	public FieldInfo field;

	[System.NonSerialized]
	public UIWidget widget;
}

[Serializable]
public class ScriptPropertyAnimation : MonoBehaviour
{
	private Animation animator;
	public List<ScriptPropertyAnimationData> animations;

	public string animationName = string.Empty;
	public float animationLength;
	
	public void AddPropertyAnimation(System.Type type, AnimationCurve curve, string propertyName, string path)
	{
		EnsureAnimationsAreCreated();
		
		ScriptPropertyAnimationData data = new ScriptPropertyAnimationData();
		// The assembly-qualified name lets Type.GetType find the type again at Start even when it
		// lives in another assembly.
		data.typeName = type.AssemblyQualifiedName;
		data.curve = curve;
		data.propertyName = propertyName;
		data.path = path;
		
		animations.Add(data);
	}
	
	private void OnEnable()
	{
		EnsureAnimationsAreCreated();
	}
	
	private void EnsureAnimationsAreCreated()
	{
		// Covers a fresh component whose list has not been deserialized, so Add never hits a null
		// list.
		if (animations == null)
		{
			animations = new List<ScriptPropertyAnimationData>();
		}
	}
	
	private void Start()
	{
		animator = animation;

		foreach (ScriptPropertyAnimationData a in animations)
		{
			Transform tm = ChildAtPath(a.path, transform);
			// When the path does not resolve, target, field and widget stay null and the entry has
			// no effect during animation.
			if (tm != null)
			{
				Type compType = System.Type.GetType(a.typeName);
				a.target = tm.GetComponent(compType);
				a.widget = tm.GetComponent<UIWidget> ();
				// Only fields are found, not properties; with Static included, a static field is
				// set regardless of the target passed.
				a.field = compType.GetField(a.propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
			}
		}
		
		StartCoroutine(Animate());
	}
	private IEnumerator Animate()
	{
		while (true)
		{
			// The loop never exits by itself; it idles until the clip plays and stops only with
			// the coroutine's owner.
			if (!animator.IsPlaying(animationName))
			{
				yield return new WaitForFixedUpdate();
				continue;
			}
			
			AnimationState currentState = animator[animationName];
			foreach (ScriptPropertyAnimationData anim in animations)
			{
				// normalizedTime passes 1 on looping clips, e.g. 2.5 in the third loop, and the
				// curve's own wrap mode decides the result.
				float animatedValue = anim.curve.Evaluate(currentState.normalizedTime);
				if (anim.field != null)
				{
					anim.field.SetValue(anim.target, animatedValue);
				} else if (anim.propertyName == "mColor.a" && anim.widget != null)
				{
					anim.widget.alpha = animatedValue;
				} 
			}
			yield return new WaitForFixedUpdate(); 
		}
	}
	
	private static Transform ChildAtPath (string path, Transform currentObject)
	{
		// Splits off the first segment: "Arm/Hand" gives selector "Arm", and the remainder "Hand"
		// is resolved from Arm's children.
		var split = path.IndexOf ("/");
		bool isFinalItemInChain = (split == -1);
		var selector = isFinalItemInChain ? path : path.Substring (0, split);
		
		if (string.IsNullOrEmpty (selector))
		{
			// An empty path, or a trailing slash, resolves to the current transform.
			return currentObject;
		}
		
		foreach (Transform child in currentObject)
		{
			// The first child with a matching name wins, even if several siblings share it.
			if (child.name == selector)
			{
				if (isFinalItemInChain)
				{
					return child;
				}
				
				return ChildAtPath (path.Substring (split + 1), child);
			}
		}
		
		return null;
	}
}
