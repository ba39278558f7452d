/*
 * Makes the attached camera render a depth texture at start and leaves any depth mode already set
 * unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		Set();
	}

	void Set()
	{
		if (GetComponent<Camera>().depthTextureMode == DepthTextureMode.None)
		{
			GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
		}
	}
}
