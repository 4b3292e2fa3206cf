/*
 * Base for timed effects that an item places on a character. Setup stores the receiver and copies
 * settings from the item's own effect component through CloneFrom. Apply starts the turn count,
 * CountDownFromRemainingTurns is called once per turn to lower it, and Withdraw clears the
 * receiver's skip offset. When the effect lands while the receiver is moving,
 * HasEffectJustAppliedWithinReceiverTurn makes the first countdown do nothing and holds back
 * moves-per-turn changes until that countdown. Every change to the remaining turns raises
 * OnLastForXTurnsChangedEvent.
 */
using UnityEngine;
using System;

[DisallowMultipleComponent]
public abstract class AbstractMolusEffectBaseBehaviour : MonoBehaviour {
    private int _lastForXRemainingTurns;
    /// <summary>
    /// Nb of turns effect will last, -1 for permanent
    /// </summary>
    [Tooltip("Nb of turns effect will last, -1 for permanent")]
    public int LastForXTurns = 1;

    /// <summary>
    /// -1 means no held-back moves-per-turn value; any other value is applied and reset at the next
    /// countdown.
    /// </summary>
    private int _storeNbMovesPerTurnUntilTurnEnded = -1;

    private IMolusEffectReceiver _receiver;

    #region // - - - PUBLIC READONLY PROPERTIES - - - //
    public bool HasEffectJustAppliedWithinReceiverTurn { get; private set; }

    /// <summary>
    /// Number of X Turns Left before the effect ends (-1 for ever)
    /// </summary>
    public int LastForXRemainingTurns
    {
        get { return _lastForXRemainingTurns; }
        // The event fires on every assignment, even when the value is unchanged, such as each
        // repeated clamp to 0.
        private set {
            _lastForXRemainingTurns = value;
            RaiseOnLastForXTurnsChangedEvent(_lastForXRemainingTurns);
        }
    }

    /// <summary>
    /// Subclasses set this to skip exactly one decrement; the countdown clears it once used.
    /// </summary>
    protected bool DoNotCountDownNextTurnFromRemainingTurns { private get; set; }

    /// <summary>
    /// Subclasses reach the receiver only through the restricted interface; the full one stays
    /// private for the skip and move updates made here.
    /// </summary>
    protected IMolusEffectReceiverRestricted Receiver
    {
        get { return _receiver; }
    }
    #endregion

    #region Events
    /// <summary>
    /// Triggers after LastForXRemainingTurns of the MolusEffectBehaviour is Changed, int value passed is the new LastForXRemainingTurns value attached
    /// </summary>
    public event EventHandler OnLastForXTurnsChangedEvent;

    private void RaiseOnLastForXTurnsChangedEvent(int lastForXTurns)
    {
        if (OnLastForXTurnsChangedEvent != null)
            OnLastForXTurnsChangedEvent(this, new IntEventArgs(lastForXTurns));
    }
    #endregion

    protected virtual void OnDestroy()
    {
        _receiver = null;
    }

    void Start()
    {
        CheckRulesConsistency();
    }

    /// <summary>
    /// Checks if the current rules of the Molus Effect are not violated (if so, throw an exception)
    /// </summary>
    protected virtual void CheckRulesConsistency()
    {
        // -1 means permanent. 0 or any other negative value throws.
        if (LastForXTurns < 1 && LastForXTurns != -1)
        {
            throw new System.Exception("RULE CONSISTENCY VIOLATION : A MolusEffectBehaviour cannot last less than 1 turn (or use -1 for infinite). Incriminated :" + gameObject.name);
        }
    }

    protected virtual void CloneFrom(AbstractMolusEffectBaseBehaviour effect)
    {
        LastForXTurns = effect.LastForXTurns;
    }

    public virtual void Setup(IMolusEffectReceiver receiver, MolusBaseBehaviour molus)
    {
        // Setup must run before Apply, the countdown or Withdraw, since all of them use the
        // receiver.
        _receiver = receiver;
        CloneFrom(molus.MolusEffectBehaviour);
    }

    public virtual void Apply(bool receiverIsMoving, GameView gameView)
    {
        HasEffectJustAppliedWithinReceiverTurn = receiverIsMoving;
        // Restarts the count from the configured total each time Apply runs, and raises the event.
        LastForXRemainingTurns = LastForXTurns;
    }

    public virtual void Withdraw()
    {
        _receiver.UpdateSkipXTurnsMolusEffectOffset(0);
    }

    public virtual void CountDownFromRemainingTurns()
    {
        // A moves-per-turn value held back during the turn the effect landed is sent to the
        // receiver here, at the first countdown.
        if(_storeNbMovesPerTurnUntilTurnEnded != -1)
        {
            _receiver.UpdateNbMovesPerTurn(_storeNbMovesPerTurnUntilTurnEnded);
            _storeNbMovesPerTurnUntilTurnEnded = -1;
        }

        // Worked example with LastForXTurns 2, applied while the receiver moves: the first call
        // only clears the flag, the second sets 1 and the third sets 0. Applied while the receiver
        // is still, the count reaches 0 after two calls.
        if (HasEffectJustAppliedWithinReceiverTurn)
        {
            HasEffectJustAppliedWithinReceiverTurn = false;
        }
        else
        {
            if(LastForXRemainingTurns == -1)
            {
                // Ignore if permanent
            }
            else
            {
                if (DoNotCountDownNextTurnFromRemainingTurns)
                {
                    DoNotCountDownNextTurnFromRemainingTurns = false;
                }
                else
                {
                    LastForXRemainingTurns--;
                }
                
                // Clamps at 0, so further calls keep assigning 0 and raising the event.
                if (LastForXRemainingTurns <= 0)
                {
                    LastForXRemainingTurns = 0;
                }
            }

        }
    }


    protected void UpdateReceiverNbMovesPerTurn(int nbMovesPerTurn, bool forceImmediateUpdateWithinTurn = false)
    {
        // While the effect has just landed, a change is held until the next countdown unless
        // forceImmediateUpdateWithinTurn is set.
        if (HasEffectJustAppliedWithinReceiverTurn && !forceImmediateUpdateWithinTurn)
        {
            _storeNbMovesPerTurnUntilTurnEnded = nbMovesPerTurn;
        }
        else {
            _receiver.UpdateNbMovesPerTurn(nbMovesPerTurn); }
    }

    protected void UpdateReceiverSkipXTurns(int nbTurnsToSkip)
    {
        if(nbTurnsToSkip > 0)
        {
            if (HasEffectJustAppliedWithinReceiverTurn)
            {
                // Lets the receiver skip one countdown of its own, matching the skipped first
                // countdown here.
                _receiver.DoNotCountDownNextTurnFromSkipXTurnsMolusOffset = true;
            }

            _receiver.UpdateSkipXTurnsMolusEffectOffset(nbTurnsToSkip);
        }
        else if (nbTurnsToSkip == -1)
        {
            // FORCE INFITE SKIP (for instance abilities)
            _receiver.ForceSkipTurnsForever();
            // A forced endless skip also makes the effect permanent, so later countdowns leave it
            // alone.
            LastForXRemainingTurns = -1;
        }
        else
        {
            // 0 and every negative value other than -1 are rejected.
            throw new System.Exception("RULE CONSISTENCY VIOLATION : a molus effect cannot set the receiver nbTurnsToSkip to 0 or a negative value");
        }
    }

    

}
