/*
 * Extension methods that read and change a particle system's emission rate over time and switch
 * its emission on or off.
 */
using UnityEngine;

public static class ParticleSystemExtensionMethods
{ 
    public static float GetEmissionRateOverTime(this ParticleSystem particleSystem)
    {
        return particleSystem.emission.rateOverTime.constantMax;
    }

    public static void SetEmissionRateOverTime(this ParticleSystem particleSystem, float emissionRate)
    {
        var emission = particleSystem.emission;
        // The rate curve is a struct copy, so it must be assigned back after changing constantMax
        // for the new rate to apply.
        var rate = emission.rateOverTime;
        rate.constantMax = emissionRate;
        emission.rateOverTime = rate;
    }

    public static void SetEmissionEnablement(this ParticleSystem particleSystem, bool isEnabled)
    {
        var emission = particleSystem.emission;
        emission.enabled = isEnabled;
    }
}
