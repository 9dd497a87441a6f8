namespace UsdDataConverter.Enums
{
    /// <summary>
    /// Current data format. 
    /// Controls whether the serializer creates a USDC or USDA file
    /// </summary>
    public enum UsdDataFormat
    {
        /// <summary>
        /// Use USDC format
        /// </summary>
        USD,
        /// <summary>
        /// Use USDA format
        /// </summary>
        USDA
    }
}
