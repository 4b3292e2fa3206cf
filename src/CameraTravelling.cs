/*
 * Debug tool for recording two camera shots and tweening between them. F1 and F2 store the current
 * position and ortho size as start and end. F3 plays the move, F4 and F5 jump to the stored shots,
 * and F6 to F9 nudge the camera. Keypad plus and minus change the duration, and the scroll wheel
 * zooms.
 */
using UnityEngine;
using DG.Tweening;

[DisallowMultipleComponent()]
[RequireComponent(typeof(Camera))]
public class CameraTravelling : MonoBehaviour
{
    public Vector3 StartPos = Vector3.zero;
    public Vector3 EndPos = Vector3.zero;
    public float StartZoom = 0;
    public float EndZoom = 0;
    public float Duration = 12;
    public Ease Easing = Ease.InOutSine;

    // =================================================================================
    // OVERRIDES
    // =================================================================================

    void Awake()
    {
        // A component that starts active is always switched off, so it runs only after being
        // enabled again later.
        if (this.isActiveAndEnabled)
        {
            this.enabled = false;
            DebugHelper.LogWarning("Deactivating Camera Travelling component");
        }

        // Inspector values for Duration and Easing are always replaced here.
        Duration = 10;
        Easing = Ease.InOutSine;
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.F1))
        {
            SetStart();
        }

        if (Input.GetKeyUp(KeyCode.F2))
        {
            SetEnd();
        }

        if (Input.GetKeyUp(KeyCode.F3))
        {
            Go();
        }

        if (Input.GetKeyUp(KeyCode.F4))
        {
            GoToStart();
        }

        if (Input.GetKeyUp(KeyCode.F5))
        {
            GoToEnd();
        }

        Vector3 position = Camera.main.transform.position;

        if (Input.GetKey(KeyCode.F6))
        {
            // 0.015 units per frame while held, so the speed depends on frame rate: about 0.45
            // units per second at 30 fps.
            position.x -= 0.015f;
        }

        if (Input.GetKey(KeyCode.F7))
        {
            position.x += 0.015f;
        }

        if (Input.GetKey(KeyCode.F8))
        {
            position.y -= 0.015f;
        }

        if (Input.GetKey(KeyCode.F9))
        {
            position.y += 0.015f;
        }

        Camera.main.transform.position = position;

        if (Input.GetKeyUp(KeyCode.KeypadPlus))
        {
            // Duration is kept between 1 and 20 seconds in whole-second steps.
            Duration = Mathf.Min(Duration + 1, 20);
        }

        if (Input.GetKeyUp(KeyCode.KeypadMinus))
        {
            Duration = Mathf.Max(Duration - 1, 1);
        }

        // Scrolling backward shrinks the ortho size, zooming in, down to 1; forward grows it up to
        // 25, in steps of 0.2.
        if (Input.GetAxis("Mouse ScrollWheel") < 0) // Backward
        {
            Camera.main.orthographicSize = Mathf.Max(Camera.main.orthographicSize - 0.2f, 1);
        }

        if (Input.GetAxis("Mouse ScrollWheel") > 0) // Forward
        {
            Camera.main.orthographicSize = Mathf.Min(Camera.main.orthographicSize + 0.2f, 25);
        }
    }

    // =================================================================================
    // METHODS
    // =================================================================================

    public void Go()
    {
        // Killing running tweens first keeps an earlier Go from fighting the new one; position
        // snaps to StartPos, but zoom tweens from its current size, not StartZoom.
        this.transform.DOKill(false);
        this.transform.position = StartPos;
        this.transform.DOMove(EndPos, Duration, false).SetEase(Easing).SetDelay(1f);

        Camera.main.DOKill(false);
        Camera.main.DOOrthoSize(EndZoom, Duration).SetEase(Easing).SetDelay(1f);
    }

    public void SetStart()
    {
        StartPos = this.transform.position;
        StartZoom = Camera.main.orthographicSize;
    }

    public void GoToStart()
    {
        this.transform.position = StartPos;
        Camera.main.orthographicSize = StartZoom;
    }

    public void SetEnd()
    {
        EndPos = this.transform.position;
        EndZoom = Camera.main.orthographicSize;
    }

    public void GoToEnd()
    {
        this.transform.position = EndPos;
        Camera.main.orthographicSize = EndZoom;
    }
}
