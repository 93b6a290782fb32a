/*
 * Holds a single settable float amount.
 */
namespace BRIRENEX.Mobile.UI.Droid
{
	public class MoneyEntry
	{
		public float Money { get; set; }
	}
}
