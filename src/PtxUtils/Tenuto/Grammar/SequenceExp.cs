/*
 * A grammar node for one expression then another; Visit passes it to the visitor's OnSequence.
 */
namespace PtxUtils.Tenuto.Grammar
{
	/// <summary>
	/// exp1 followed by exp2.
	/// </summary>
	public class SequenceExp : Expression
	{
		public readonly Expression exp1;
		public readonly Expression exp2;

		/// <summary>
		/// ExpBuilder.CreateSequence reaches this only when neither side is NotAllowed or Epsilon.
		/// </summary>
		internal SequenceExp(Expression exp1, Expression exp2)
		{
			this.exp1 = exp1;
			this.exp2 = exp2;
		}

		public override Expression Visit(ExpVisitor visitor)
		{
			return visitor.OnSequence(this);
		}
	}
}
