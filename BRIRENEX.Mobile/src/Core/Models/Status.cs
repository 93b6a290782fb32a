namespace BRIRENEX.Mobile.Core.Models
{
    /// <summary>
    /// Task status ids that the screens treat specially. An emergency task (703) cannot be
    /// accepted or rejected from the app.
    /// </summary>
    public enum Status
    {
        Emergency = 703
    }
}
