/*
 * At Start, launches an endless DOTween rotation around Z, either full turns or a swing between
 * two angles. The speed is drawn once from the inspector range.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class AutoRotateController : MonoBehaviour 
{
    public bool IsOscillating;
    private float _speed;
    [Range(-200, 200)]
    public float MinSpeed = -100;
    [Range(-200, 200)]
    public float MaxSpeed = 100;
    [ConditionalHide("IsOscillating", HideInInspector = true)]
    public float OscillationAngle = 10;
    public Ease Easing = Ease.Linear;

    void Start ()
    {
        // The sign of the speed picks the direction and the magnitude sets the time: 50 gives a
        // 0.02 second turn, and -4 gives 0.25 seconds turning the other way. Exactly 0 gives an
        // infinite duration and, through Math.Sign, no turn.
        _speed = UnityEngine.Random.Range(MinSpeed, MaxSpeed);
        float rotationDuration = Math.Abs(1 / _speed);

        Vector3 currentAngles = transform.localRotation.eulerAngles;

        if(!IsOscillating){
            Vector3 finalAngles = currentAngles + new Vector3(0, 0, Math.Sign(_speed) * 359.9f);
            transform.DOLocalRotate(finalAngles, rotationDuration, RotateMode.Fast)
                .SetEase(Easing)
                .SetLoops(-1, LoopType.Incremental);
        }else{
            // Swings take 100 times as long, so a speed of 50 means 2 seconds per leg.
            rotationDuration *= 100;
            Vector3 finalAngles1 = currentAngles + new Vector3(0, 0, OscillationAngle);
            Vector3 finalAngles2 = currentAngles - new Vector3(0, 0, OscillationAngle);

            var sequence = DOTween.Sequence();

            // Snaps to one end first, so each loop sweeps from -OscillationAngle to
            // +OscillationAngle and back.
            transform.localRotation = Quaternion.Euler(finalAngles2.x, finalAngles2.y, finalAngles2.z);

            sequence.Append(transform.DOLocalRotate(finalAngles1, rotationDuration, RotateMode.Fast).SetEase(Easing));
            sequence.Append(transform.DOLocalRotate(finalAngles2, rotationDuration, RotateMode.Fast).SetEase(Easing));
            sequence.SetLoops(-1, LoopType.Restart);
        }
    }
}
