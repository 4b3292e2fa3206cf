using UnityEngine;

/// <summary>
/// Hero controller setup.
/// </summary>
public class HeroControllerSetup : CharacterBaseControllerSetup {
}
