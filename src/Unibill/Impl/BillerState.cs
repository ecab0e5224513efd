/*
 * Lists the biller's initialisation states; NOT_INITIALISED is 0, the enum default.
 */
namespace Unibill.Impl 
{
	public enum BillerState {
		NOT_INITIALISED,
		INITIALISING,
		INITIALISED,
		INITIALISED_WITH_ERROR,
		INITIALISED_WITH_CRITICAL_ERROR
	}
}
