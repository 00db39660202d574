namespace HouseClient
{
    /// <summary>
    /// How OpenlabHtmlHelper.TryGetHtmlElement matches an element of the wanted tag to the value.
    /// </summary>
    public enum TryGetHEByTagEnum
    {
        /// <summary>The id equals the value.</summary>
        Id,

        /// <summary>The id contains the value.</summary>
        IdContains,

        /// <summary>The class attribute contains the value.</summary>
        ClassContains,

        /// <summary>The class attribute or the id equals the whole value.</summary>
        Attr
    }
}
