/*
 * Each frame while a target is set, parents this camera to the target and applies OrthoSize to
 * Camera.main.
 */
using UnityEngine;

[DisallowMultipleComponent()]
[RequireComponent(typeof(Camera))]
public class CameraFollowing : MonoBehaviour
{
    public Transform ObjectToFollow = null;
    public float OrthoSize = 4f;

    // =================================================================================
    // OVERRIDES
    // =================================================================================

    // Update is called once per frame
    private void Update()
    {
        if (ObjectToFollow != null)
        {
            this.transform.SetParent(ObjectToFollow);
            Camera.main.orthographicSize = OrthoSize;
            // This is reset every frame, so the main camera, when it is this parented camera,
            // stays on the target.
            Camera.main.transform.localPosition = Vector3.zero;
        }
    }
}
