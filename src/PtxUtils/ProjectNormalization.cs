namespace PtxUtils
{
	/// <summary>
	/// The Unicode normalization form of a project's text (see <see cref="StringUtils.Normalize"/>)
	/// </summary>
	public enum ProjectNormalization
	{
		Undefined,
		NFC,
		NFD
	}
}
