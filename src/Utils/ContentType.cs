/*
 * Kinds of downloaded content, with Unknown first as the default.
 */
namespace Utils
{
	public enum ContentType
	{
		Unknown,
		Html,
		Jpeg,
		Gif,
		Text
	}
}
