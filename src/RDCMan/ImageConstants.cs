namespace RDCMan
{
    /// <summary>
    /// Image indexes in the server tree's image list. ByTypeThenByName puts the higher index
    /// first.
    /// </summary>
    public enum ImageConstants
    {
        Disconnected,
        Connecting,
        Connected,
        Group
    }
}
