namespace DrareVia.Styles
{
    /// <summary>
    /// Defines how to render border on the picture
    /// </summary>
    public enum BorderDrawingStyle
    {
        /// <summary>
        /// Inside has the value 0, so an unset field of this type means Inside.
        /// </summary>
        Inside,

        Outside
    }
}
