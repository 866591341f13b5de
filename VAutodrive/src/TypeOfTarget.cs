namespace VAutodrive
{
    /// <summary>
    /// A static target is DrivingData.StaticTarget, a moving one is DrivingData.MovingTarget.
    /// </summary>
    internal enum TypeOfTarget
    {
        StaticTarget,
        MovingTarget
    }
}
