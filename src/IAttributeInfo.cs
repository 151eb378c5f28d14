namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// The attributes, levels and interactions of a conjoint design. Attribute, level and
    /// interaction indices are zero-based.
    /// </summary>
    public interface IAttributeInfo
    {
        /// <summary>
        /// Number of attributes in the design
        /// </summary>
        int AttributeCount { get; }

        /// <summary>
        /// Number of interactions in the design
        /// </summary>
        int InteractionCount { get; }

        /// <summary>
        /// Get how an attribute is coded
        /// </summary>
        /// <param name="nAttr">The attribute</param>
        /// <returns>The coding method of the attribute</returns>
        AttributeCodingMethod GetAttributeCodingMethod(int nAttr);

        /// <summary>
        /// Get the label of an attribute
        /// </summary>
        /// <param name="nAttr">The attribute</param>
        /// <returns>The label of the attribute</returns>
        string GetAttributeLabel(int nAttr);

        /// <summary>
        /// Get the number of levels of an attribute
        /// </summary>
        /// <param name="nAttr">The attribute</param>
        /// <returns>The number of levels of the attribute</returns>
        int GetAttributeLevelCount(int nAttr);

        /// <summary>
        /// Get the label of a level
        /// </summary>
        /// <param name="nAttr">The attribute</param>
        /// <param name="nLevel">The level of the attribute</param>
        /// <returns>The label of the level</returns>
        string GetAttributeLevelLabel(int nAttr, int nLevel);

        /// <summary>
        /// Get the value of a level of a linear or piecewise attribute
        /// </summary>
        /// <param name="nAttr">The attribute</param>
        /// <param name="nLevel">The level of the attribute</param>
        /// <param name="bRescaled">Return the value rescaled for coding rather than as entered?</param>
        /// <returns>The value of the level</returns>
        double GetAttributeLevelValue(int nAttr, int nLevel, bool bRescaled);

        /// <summary>
        /// Get the two attributes of an interaction
        /// </summary>
        /// <param name="nInteraction">The interaction</param>
        /// <param name="nAttr1">Receives the first attribute</param>
        /// <param name="nAttr2">Receives the second attribute</param>
        void GetInteraction(int nInteraction, ref int nAttr1, ref int nAttr2);
    }
}
