/*
 * Moves its object along an inward spiral: a throw that lands on nothing enables it on the trail's
 * sprite, which swirls down into the water. The spiral starts where the object is when enabled,
 * around a centre StartRadius to its left; the radius shrinks to 0 over Duration seconds while the
 * object turns TurnsPerSecond times a second; then it stays at the centre.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class SpiralInverseMovement : MonoBehaviour
{
    public float StartRadius = 0.5f;
    public float Duration = 1f;
    public float TurnsPerSecond = 2f;

    private Vector3 _centre;
    private float _elapsedTime;

    private void OnEnable()
    {
        _centre = transform.localPosition - new Vector3(StartRadius, 0f, 0f);
        _elapsedTime = 0f;
    }

    private void Update()
    {
        _elapsedTime += Time.deltaTime;
        float radius = StartRadius * (1f - Mathf.Clamp01(_elapsedTime / Duration));
        float angle = _elapsedTime * TurnsPerSecond * 360f * Mathf.Deg2Rad;
        transform.localPosition = _centre + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * radius;
    }
}
