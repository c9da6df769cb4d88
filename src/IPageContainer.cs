/*
 * Implemented by anything that holds a page and hands it back.
 */
namespace LolaLaterList
{
	public interface IPageContainer
	{
		RilPage getContainedPage();
	}
}
