/*
 * Base for anything that moves on the tile grid. It holds the per-turn move count and animation
 * timings, and finds an optional PathFindingBaseBehaviour on the same object in Awake. It
 * validates configuration at Start through the overridable CheckRulesConsistency, and tells the
 * path finder its path ended in EndMove. Subclasses expose their IMoveable and animate each step
 * in DoWaitMove.
 */
using UnityEngine;
using System.Collections;

public abstract class AbstractMoveableBaseBehaviour : MonoBehaviour
{
    [SerializeField]
    public int NbMovesPerTurnByDefault = 1;

    [Header("Move Durations")]
    [Range(0f, 1f)]
    public float MoveDuration = 0.4f;
    [Range(0f, 1f)]
    public float Rotate90Duration = 0.3f;
    [Range(0f, 1f)]
    public float Rotate180Duration = 0.15f;

    [Range(0f, 1f)]
    public float StayPutDuration = 0.4f;
    [Range(0f, 1.5f)]
    public float StayPutBumpScale = 1.1f;

    public abstract IMoveable Moveable { get; }

    protected PathFindingBaseBehaviour _pathFindingBehaviour;

    public virtual void Awake()
    {
        // May be null; members using it check first or rely on CheckRulesConsistency in
        // subclasses.
        _pathFindingBehaviour = gameObject.SafeGetComponent<PathFindingBaseBehaviour>(false);
    }

    public virtual void OnEnable()
    {

    }

    public virtual void OnDestroy()
    {
        _pathFindingBehaviour = null;
    }

    public virtual void Start()
    {
        CheckRulesConsistency();
    }

    protected virtual void CheckRulesConsistency()
    {

    }

    public virtual void EndMove()
    {
        if (_pathFindingBehaviour != null)
        {
            _pathFindingBehaviour.EndPathFinding();
        }
    }

    public abstract IEnumerator DoWaitMove(GameView gameView);
}
