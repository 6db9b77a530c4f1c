/*
 * Shows and hides objects tied to animation names, and Start hides every listed object. With
 * OnlyOneObjActive set, each call first hides all objects, so SetActiveGameObject(name, false)
 * leaves none visible. Null entries are skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationObjectsActivator : MonoBehaviour 
{
	[System.Serializable]
	public struct AnimationObjectData
	{
		public string animName;
		public GameObject gObject;
	}

	public List<AnimationObjectData> animObjects;
	public bool OnlyOneObjActive = true;

	public void Start()
	{
		foreach(var data in animObjects)
		{
			if(data.gObject == null)
				continue;

			data.gObject.SetActive(false);
		}
	}

	public void SetActiveGameObject(string animName, bool isActive)
	{
		foreach(var data in animObjects)
		{
			if(data.gObject == null)
				continue;

			if(OnlyOneObjActive)
			{
				data.gObject.SetActive(false);
			}
			if(data.animName.Equals(animName))
			{
				data.gObject.SetActive(isActive);
			}
		}
	}
}
