/*
 * Adds a ClockWise setting but overrides nothing, so it moves by the base rules.
 */
using UnityEngine;

public class PathFindingBoomerangBehaviour : PathFindingBaseBehaviour 
{
    public bool ClockWise;
}
