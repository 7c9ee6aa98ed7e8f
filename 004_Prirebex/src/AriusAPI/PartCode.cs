namespace AriusAPI
{
    /// <summary>
    /// The table parts whose overrides Segment.RemoveOverride clears.
    /// </summary>
    internal enum PartCode
    {
        Loss,
        SAndS,
        FDUltimate_Loss,
        FDUltimate_ALAE,
        FDUltimate_Claims,
        FDUltimate_S_and_S,
        FDUltimate_Premiums,
        BFUltimate_Loss,
        BFUltimate_ALAE,
        BFUltimate_Claims,
        BFUltimate_S_and_S,
        BFUltimate_Premiums
    }
}
