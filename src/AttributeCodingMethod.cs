namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// How the utilities of an attribute are coded
    /// </summary>
    public enum AttributeCodingMethod
    {
        Partworth,
        Linear,
        Piecewise,
        Priceseg,
        MaxDiff,
        Excluded
    }
}
