using UnityEngine;

/// <summary>
/// <para>DESCRIPTION :</para>
/// 
/// This class is the base class for all NPC behaviours.
/// 
/// Behaviours' are used to separate GamePlay physics from View Animations.
/// 
/// They rely strongly on NPC Controller to execute correctly.
/// Do not add this class as a behaviour to a prefab : it is automatically instantiated by NPCController when necessary.
/// 
/// 
/// <para>REQUIRED COMPONENTS : none.</para>
/// </summary>
[DisallowMultipleComponent]
public class NPCBaseBehaviour : MonoBehaviour {
    /// <summary>
    /// The NPC Controller - private.
    /// </summary>
    private NPCController _npcController;

    /// <summary>
    /// The NPC Controller - protected.
    /// </summary>
    protected NPCController NPCController {
        get {
            return _npcController;
        }
    }

    protected virtual void OnDestroy() {
        UnregisterNPCController();
    }

    /// <summary>
    /// Updates the Behaviour controller.
    /// </summary>
    /// <param name="npcController">New Controller to assign to the Behaviour</param>
    public void SetNPCController(NPCController npcController) {
        if (_npcController != null) {
            UnregisterNPCController();
        }

        RegisterNPCController(npcController);
    }

    /// <summary>
    /// Called when the NPC Controller is assigned or reasigned.
    /// </summary>
    /// <param name="npcController">Newly assigned Controller</param>
    protected virtual void RegisterNPCController(NPCController npcController) {
        _npcController = npcController;
    }

    /// <summary>
    /// Called when the NPC Controller is about to be removed (i.e is about to be either reassigned or to go null).
    /// </summary>
    protected virtual void UnregisterNPCController() {
        _npcController = null;
    }
}
