namespace DortaTec.Views
{
    /// <summary>
    /// Which dialog the overlay of <see cref="ActivityScreenBase"/> shows.
    /// </summary>
    public enum BaseDialogType
    {
        None,
        AddPhoto,
        Choice
    }
}
