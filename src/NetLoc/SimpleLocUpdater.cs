using System;

namespace NetLoc
{
	/// <summary>
	/// Updates a single locatizable object using a simple action (delegate)
	/// </summary>
	public sealed class SimpleLocUpdater : LocUpdater
	{
		private readonly Action<Localizer> action;

		/// <summary>
		/// Initializes a new instance of the <see cref="SimpleLocUpdater"/> class.
		/// </summary>
		/// <param name="action">Action to call when <see cref="Update"/> is called
		///</param>
		public SimpleLocUpdater(Action<Localizer> action)
		{
			this.action = action;
		}

		/// <summary>
		/// Calls the localization action passed to the constructor
		/// </summary>
		/// <returns>Returns <c>true</c></returns>
		public bool Update(Localizer localizer)
		{
			action(localizer);
			// Always reports success. An exception thrown by the action reaches the caller.
			return true;
		}

		/// <summary>
		/// The LocKey represents nothing as <see cref="SimpleLocUpdater"/> doesn't
		/// process individual string values
		/// </summary>
		public LocKey LocKey
		{
			// Always null, so callers must cope with an updater that has no single key.
			get { return null; }
		}
	}
}
