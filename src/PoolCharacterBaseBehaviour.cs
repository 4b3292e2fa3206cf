/*
 * Caches the CharacterBaseController on the same GameObject in Awake, for subclasses to use.
 */
using UnityEngine;

public class PoolCharacterBaseBehaviour : MonoBehaviour
{
	protected CharacterBaseController _poolCharacterController;
	
	private void Awake()
	{
        _poolCharacterController = gameObject.SafeGetComponent<CharacterBaseController>();
	}
}
