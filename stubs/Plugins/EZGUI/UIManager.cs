// Stand-in of EZ GUI's UIManager: whether the pointer (the mouse position) is over a control,
// found as EZ GUI does by a ray from the UI camera against the colliders on the UI's layers.
using UnityEngine;

public class UIManager : MonoBehaviour
{
	public static UIManager instance;

	public Camera uiCamera;
	public LayerMask rayMask = -1;

	public void Awake()
	{
		instance = this;
	}

	public static bool Exists()
	{
		return null != instance;
	}

	public bool DidAnyPointerHitUI()
	{
		RaycastHit HitInfo;
		return null != uiCamera && Physics.Raycast(uiCamera.ScreenPointToRay(Input.mousePosition), out HitInfo, float.PositiveInfinity, rayMask);
	}
}
