/*
 * Where a search looks: title, url, or both.
 */
namespace LolaLaterList
{
	public enum SearchByCriterion
	{
		TitleIncl,
		UrlIncl,
		TitleUrlIncl
	}
}
