namespace MapGeneration
{
    /// <summary>
    /// Six cell kinds; Empty is zero, the default for new cells.
    /// </summary>
    public enum TileType
    {
        Empty,
        Floor,
        Wall,
        Door,
        JoinPoint,
        Custom
    }
}
