namespace HyperCasual
{
    /// <summary>
    /// A yes/no answer that may not be given yet; stored as 0, 1 and 2.
    /// </summary>
    public enum Ternary
    {
        Undefined = 0,
        True = 1,
        False = 2,
    }
}
