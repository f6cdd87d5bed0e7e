namespace NetLoc
{
	/// <summary>
	/// Updates a localizable object with the strings of a <see cref="Localizer"/>.
	/// </summary>
	public interface LocUpdater
	{
		/// <summary>
		/// Updates the object using <paramref name="localizer"/>; returns <c>true</c> on success.
		/// </summary>
		bool Update(Localizer localizer);

		/// <summary>
		/// The key of the single string this updater handles, or null if it handles no single string.
		/// </summary>
		LocKey LocKey { get; }
	}
}
