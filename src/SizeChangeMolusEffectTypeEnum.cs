/// <summary>
/// Three size-change molus effect kinds; their names encode a footprint such as 1x2.
/// </summary>
public enum SizeChangeMolusEffectTypeEnum
{
    Size1x2PoolBoard,
    Size1x2Kayak,
    Size2x1PoolNoodle
}
