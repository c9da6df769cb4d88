/*
 * Origin of a page: from the Ril service, or added Local.
 */
namespace LolaLaterList
{
	public enum PageSource
	{
		Ril,
		Local
	}
}
