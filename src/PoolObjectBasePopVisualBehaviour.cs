/*
 * Concrete pool-object visual base. It keeps the inherited dump and removal animations, and throws
 * if the encounter animation runs without being overridden.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;

public class PoolObjectBasePopVisualBehaviour : AbstractPoolObjectPopVisualBehaviour {
    
    public override IEnumerator DoWaitAnimationEncounterCharacter(GameView gameView)
    {
        throw new Exception("Pool Object Base Pop Visual Behaviour : DOWaitAnimationEncounterCharacter should be overridden");
    }
}
