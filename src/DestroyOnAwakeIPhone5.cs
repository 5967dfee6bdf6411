/*
 * Destroys its game object in Awake on Android when the screen ratio is at most a fixed threshold,
 * or on the IOS_1136x640 platform.
 */
using UnityEngine;

public class DestroyOnAwakeIPhone5:MonoBehaviour{
	
	

	void Awake(){
        if(DeviceUtils.IsAndroid)
        {
            float ratio = ScreenUtil.CurrentRatio;
            float iPhone5ratio = 0.625323f;
            if(ratio <= iPhone5ratio)
            {
                DestroyThisGameObject();
            }
        }
        else if(DeviceDiagnosis.Instance.GetPlatform() == DeviceDiagnosis.DeviceType.IOS_1136x640)
        {
            DestroyThisGameObject();
        }
	}
    
    private void DestroyThisGameObject()
    {
        // Removes the object at once rather than at the end of the frame.
        DestroyImmediate(this.gameObject);
    }
}
