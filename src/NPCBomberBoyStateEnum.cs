/// <summary>
/// Five bomber boy NPC states, from preparing to jump to getting out.
/// </summary>
public enum NPCBomberBoyStateEnum
{
    PreparingToJump,
    WillJump,
    WillBomb,
    WillSwimBack,
    GettingOut
}
