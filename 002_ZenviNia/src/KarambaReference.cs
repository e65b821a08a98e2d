namespace ZenviNia
{
    /// <summary>
    /// Which supported Karamba release is loaded, newest first; None when none is.
    /// </summary>
    public enum KarambaReference
    {
        None = 0,
        Latest,
        Penultimate,
        Antepenultimate,
        Preantepenultimate
    }
}
