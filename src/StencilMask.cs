using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Places this object between the target and the camera and keeps it facing the camera.
/// </summary>
[ExecuteInEditMode]
public class StencilMask : MonoBehaviour
{
	/// <summary>
	/// 0 puts the object on the target, 1 on the camera; 0.25 places it a quarter of the way toward
	/// the camera.
	/// </summary>
	[SerializeField] [Range(0.0f, 1.0f)] private float t = 0;
	[SerializeField] private Camera cam = null;
	[SerializeField] private Transform targetTransform;
	[SerializeField] private bool active = true;

	private void Update()
	{
		if (active)
		{
			SolvePosition();
			SolveRotation();
		}
	}

	private void SolvePosition()
	{
		if (cam == null)
		{
			return;
		}

		// Without a camera both steps return early, but a missing targetTransform still throws
		// here.
		transform.position = Vector3.Lerp(targetTransform.position, cam.transform.position, t);
	}

	private void SolveRotation()
	{
		if (cam == null)
		{
			return;
		}

		transform.LookAt(cam.transform);
	}
}
