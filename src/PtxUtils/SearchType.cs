namespace PtxUtils
{
	/// <summary>
	/// How a <see cref="StringSearcher{T}"/> matches the search text against its items' texts
	/// </summary>
	public enum SearchType
	{
		/// <summary>The text begins with the search text, found as a range of the sorted index</summary>
		Contains,
		/// <summary>The whole text matches the search text</summary>
		Exact
	}
}
