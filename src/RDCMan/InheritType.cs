namespace RDCMan
{
    /// <summary>
    /// Written to the .rdg file by name.
    /// </summary>
    public enum InheritType
    {
        None,
        FromParent,
        FromGroup
    }
}
