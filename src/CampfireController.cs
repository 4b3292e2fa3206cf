/*
 * Plays the campfire sound on enable when environment effects are on. It also keeps child
 * particles drawn relative to the campfire sprite, and toggles Effects each frame to follow that
 * preference.
 */
using UnityEngine;

public class CampfireController : MonoBehaviour 
{   
    public GameObject Effects;

    private void OnEnable()
    {
        if(UserDataManager.UserPreferences.AreEnvironementEffectsEnabled)
        {
            var globalControllers = GameObject.FindGameObjectWithTag(ScriptableObjectsManager.Settings.GlobalControllersTag);
            var soundManager = globalControllers.SafeGetComponent<SoundManager>(true);
            if(null != soundManager)
            {
                soundManager.PlayCampfireSound();
            }
        }
    }

    private void Start()
    {
        int parentSortingOrder = GetComponent<SpriteRenderer>().sortingOrder;

        ParticleSystem[] childParticles = GetComponentsInChildren<ParticleSystem>();
        foreach(ParticleSystem p in childParticles)
        {
            var renderer = p.GetComponent<Renderer>();
            // Adding the parent's order keeps particles stacked relative to the sprite: parent 10
            // and particle 2 give 12.
            renderer.sortingOrder += parentSortingOrder;
        }
    }

    private void Update()
    {
        // Runs every frame, so a preference change shows at once; the sound is only decided in
        // OnEnable.
        Effects.SetActive(UserDataManager.UserPreferences.AreEnvironementEffectsEnabled);
    }
}
