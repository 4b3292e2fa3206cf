/*
 * After the base turn-end logic, every turn end with SkipXTurns at 0 plays the window sound,
 * whatever state the emitter is in.
 */
using System;
using UnityEngine;

public class EmitterDraughtBehaviour : EmitterBaseBehaviour {
    protected override void NPCController_OnTurnEndedEvent(object sender, EventArgs e) {
        base.NPCController_OnTurnEndedEvent(sender, e);

        if (NPCController.Item.SkipXTurns == 0) {
            GameObject controllersGO = GameObject.FindGameObjectWithTag(ScriptableObjectsManager.Settings.GlobalControllersTag);

            SoundManager soundManager = controllersGO.SafeGetComponent<SoundManager>();
            if (soundManager != null) {
                soundManager.PlayWindowSound();
            }
        }
    }
}
