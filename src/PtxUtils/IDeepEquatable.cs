namespace PtxUtils
{
	/// <summary>
	/// Compares the whole content of two objects, not only their identity.
	/// </summary>
	public interface IDeepEquatable<T>
	{
		bool DeepEquals(T other);
	}
}
