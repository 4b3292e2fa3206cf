/*
 * Replaces the base throw animation with a smaller trail and different sounds, while the base
 * class still handles targeting, validation and applying effects. The pick-up sound plays when the
 * trail appears. At impact the water sound plays whether or not the tile holds a character, and
 * only a hit on a character adds the zoom, shake and camera return. With no target tile the trail
 * grows and fades in place over the on-nothing duration, not the out-of-pool one.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;

public class MolusHookBehaviour : MolusBaseBehaviour
{
    /// <summary>
    /// Animates the Molus throw (do not apply it on Target)
    /// </summary>
    /// <param name="sourceCoordinates">The coordinates to appear from</param>
    /// <param name="targetCoordinates">The coordinates to reach</param>
    /// <param name="isTileEmpty">Whether the target is empty or not (used to trigger different effects/sounds)</param>
    /// <param name="gameView"></param>
    /// <returns>a Coroutine to be called with StartCoroutine</returns>
    protected override IEnumerator DoWaitAnimationThrow(TileCoordinates sourceCoordinates, TileCoordinates targetCoordinates, bool isTileEmpty, GameView gameView)
    {
        //Instantiate a Molus at the given position but blank
        GameObject spriteGO = Instantiate(ScriptableObjectsManager.PrefabLibrary.ThrowableSmallTrail);
        // Uses the small trail prefab but still puts the item's sprite on it.
        spriteGO.name = _poolObjectController.name + " trail";
        SpriteRenderer spriteRenderer = spriteGO.GetComponentInChildren<SpriteRenderer>();
        spriteRenderer.sprite = _poolObjectController.MolusSprite;
        spriteGO.transform.localScale = new Vector3(.5f, .5f, 1);
        Vector3 sourcePosition = GameDataHelper.GetPositionFromTileCoordinates(sourceCoordinates);
        spriteGO.transform.position = sourcePosition;


        gameView.SoundManager.PlayPickedUpSound();

        // Same timeline as the base when there is a target tile. With totalDuration 1 and
        // fadeDuration 0.2, the coroutine resumes at 0.8 and the trail is destroyed at 1.
        if (targetCoordinates != null)
        {
            //Move it to the target position (faded out)
            Vector3 targetPosition = GameDataHelper.GetPositionFromTileCoordinates(targetCoordinates);
            float totalDuration = ScriptableObjectsManager.Settings.AnimationThrowMolusDuration;
            float fadeDuration = ScriptableObjectsManager.Settings.AnimationThrowMolusFadeDuration;

            float durationBeforeImpact = totalDuration - fadeDuration;


            // ADDITIONAL CAMERA STUFF //
            if (!isTileEmpty)
            {
                // WAIT UNTIL THE END OF THE DURATIONS TO ZOOM AND FADE THE PARTICLE - ALSO SET A LOW ZOOM THAN 50% CAUSE THROWABLE IS "TOO MUCH IN FACE"
                StartCoroutine(gameView.DoWaitZoomCameraTo(targetPosition, 0.3f, 0.9f, fadeDuration));
            }
            // END ADDITIONAL CAMERA STUFF //

            spriteRenderer.DOFade(1, fadeDuration).SetEase(Ease.InCubic);
            spriteGO.transform.DOMove(targetPosition, totalDuration);
            spriteGO.transform.DOScale(1.1f, totalDuration / 2f);
            spriteGO.transform.DOScale(0.7f, (totalDuration / 2f)-fadeDuration).SetDelay(totalDuration / 2f);
            spriteGO.transform.DOScale(1, fadeDuration / 2).SetDelay(durationBeforeImpact);
            spriteGO.transform.DOScale(0.5f, fadeDuration / 2).SetDelay(durationBeforeImpact + (fadeDuration / 2));
            spriteRenderer.DOFade(0, fadeDuration).SetEase(Ease.OutCubic).SetDelay(durationBeforeImpact).OnComplete(
                () =>
                {
                    Destroy(spriteGO);
                }
                );

            //Wait until the impact
            yield return new WaitForSeconds(durationBeforeImpact);

            //Make it explode once arrived
            if (!isTileEmpty)
            {
                // Both branches play the same impact sound; they differ only in the camera shake
                // and return.
                gameView.SoundManager.PlayThrowOnWaterSound();
                StartCoroutine(gameView.DoAnimationShakeGameZone());
                StartCoroutine(gameView.DoWaitMoveCameraBackToSavedSettings(2f));
            }
            else { gameView.SoundManager.PlayThrowOnWaterSound(); }
        }
        else
        {
            // Here fade and scale use different durations, so the fade-out is delayed. With
            // duration 1 and durationFade 0.2, the fade-in runs from 0 to 0.2 and the fade-out
            // from 0.8 to 1, ending together with the scale.
            float durationFade = ScriptableObjectsManager.Settings.AnimationThrowMolusFadeDuration;
            float duration = ScriptableObjectsManager.Settings.AnimationThrowMolusOnNothingDuration;
            spriteRenderer.DOFade(1, durationFade).SetEase(Ease.InCubic);
            spriteGO.transform.DOScale(1, duration);
            spriteGO.GetComponentInChildren<SpiralInverseMovement>().enabled = true;

            ParticleSystem particle = spriteGO.GetComponentInChildren<ParticleSystem>();
            ParticleSystem.MainModule mainModule = particle.main;
            // Sets a fixed particle lifetime of half the on-nothing duration, e.g. 0.5 for a
            // duration of 1, instead of the base's multiplier.
            mainModule.startLifetime = duration/2;

            float durationBeforeImpact = duration - durationFade;

            spriteRenderer.DOFade(0, durationFade).SetEase(Ease.OutCubic).SetDelay(durationBeforeImpact).OnComplete(
                () =>
                {
                    // Stopping emission before the delayed destroy leaves particles already
                    // emitted on screen for those last 0.2 seconds.
                    particle.Stop();
                    Destroy(spriteGO, 0.2f); // need to give a sufficient Delay cause Particle needs one more frame to Setup properly
                }
                );
            gameView.SoundManager.PlayThrowOnNothingSound();
        }
      
    }
}
