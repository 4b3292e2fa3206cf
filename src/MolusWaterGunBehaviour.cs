/*
 * Gives the water gun its own throw animation on top of the base targeting and effect logic. The
 * small trail is not given the item's sprite, so it shows whatever its prefab's renderer already
 * holds. The water-gun sound plays at launch. Timing matches the hook animation: a throw at a tile
 * returns at impact, and a throw at nothing grows and fades in place over the on-nothing duration.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;

public class MolusWaterGunBehaviour : MolusBaseBehaviour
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
        // No sprite is copied after this; only the name, scale and position are set on the
        // instance.
        spriteGO.name = _poolObjectController.name + " trail";
        SpriteRenderer spriteRenderer = spriteGO.GetComponentInChildren<SpriteRenderer>();
        spriteGO.transform.localScale = new Vector3(.5f, .5f, 1);
        Vector3 sourcePosition = GameDataHelper.GetPositionFromTileCoordinates(sourceCoordinates);
        spriteGO.transform.position = sourcePosition;


        gameView.SoundManager.PlayWatergunSound();

        // With a target tile, the trail flies there over totalDuration. For example, with 1 and
        // 0.2 the coroutine resumes at 0.8 and the trail is destroyed at 1.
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
            spriteGO.transform.DOScale(0.7f, (totalDuration / 2f) - fadeDuration).SetDelay(totalDuration / 2f);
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
                // The impact sound is the same for a character and an empty tile; only a hit on a
                // character shakes the zone and starts the camera's return.
                gameView.SoundManager.PlayThrowOnWaterSound();
                StartCoroutine(gameView.DoAnimationShakeGameZone());
                StartCoroutine(gameView.DoWaitMoveCameraBackToSavedSettings(2f));
            }
            else { gameView.SoundManager.PlayThrowOnWaterSound(); }
        }
        else
        {
            // With no target tile the trail stays put. The fade-out starts at duration minus
            // durationFade, so with 1 and 0.2 it runs from 0.8 to 1, alongside the end of the
            // scale-up.
            float durationFade = ScriptableObjectsManager.Settings.AnimationThrowMolusFadeDuration;
            float duration = ScriptableObjectsManager.Settings.AnimationThrowMolusOnNothingDuration;

            spriteRenderer.DOFade(1, durationFade).SetEase(Ease.InCubic);
            spriteGO.transform.DOScale(1, duration);
            spriteGO.GetComponentInChildren<SpiralInverseMovement>().enabled = true;

            ParticleSystem particle = spriteGO.GetComponentInChildren<ParticleSystem>();
            ParticleSystem.MainModule mainModule = particle.main;
            // Particles live for half the on-nothing duration.
            mainModule.startLifetime = duration / 2;

            float durationBeforeImpact = duration - durationFade;

            spriteRenderer.DOFade(0, durationFade).SetEase(Ease.OutCubic).SetDelay(durationBeforeImpact).OnComplete(
                () =>
                {
                    // Emission stops first, and the object is removed 0.2 seconds later.
                    particle.Stop();
                    Destroy(spriteGO, 0.2f); // need to give a sufficient Delay cause Particle needs one more frame to Setup properly
                }
                );
            gameView.SoundManager.PlayThrowOnNothingSound();
        }
      
    }
}
