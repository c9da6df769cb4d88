/*
 * A single test of whether a page matches a search value.
 */
using System;

namespace LolaLaterList
{
	public interface ISearchComparer
	{
		bool matchesValue(RilPage page, String value);
	}
}
