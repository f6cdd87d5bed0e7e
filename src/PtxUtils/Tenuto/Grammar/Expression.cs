namespace PtxUtils.Tenuto.Grammar
{
	/// <summary>
	/// A node of a grammar expression. Build expressions through ExpBuilder.
	/// </summary>
	public abstract class Expression
	{
		/// <summary>
		/// What is left of this expression when attributes are not allowed; filled in by AttPruner.
		/// </summary>
		public Expression attributePrunedExp;

		/// <summary>
		/// The expression that matches nothing.
		/// </summary>
		public static readonly Expression NotAllowed = new NotAllowedExp();

		/// <summary>
		/// The empty pattern.
		/// </summary>
		public static readonly Expression Epsilon = new EpsilonExp();

		public abstract Expression Visit(ExpVisitor visitor);

		private sealed class NotAllowedExp : Expression
		{
			public override Expression Visit(ExpVisitor visitor)
			{
				return visitor.OnNotAllowed();
			}
		}

		private sealed class EpsilonExp : Expression
		{
			public override Expression Visit(ExpVisitor visitor)
			{
				return visitor.OnEpsilon();
			}
		}
	}
}
