namespace VAutodrive
{
    /// <summary>
    /// Values follow the game's own landing gear state numbers, so they must not change.
    /// </summary>
    internal enum RetractableGearState
    {
        Deployed = 0,
        Retracting = 1,
        Deploying = 2,
        Retracted = 3
    }
}
