/*
 * A two-way choice node of the grammar; Visit passes it to the visitor's OnChoice.
 */
namespace PtxUtils.Tenuto.Grammar
{
	/// <summary>
	/// Either exp1 or exp2.
	/// </summary>
	public class ChoiceExp : Expression
	{
		public readonly Expression exp1;
		public readonly Expression exp2;

		/// <summary>
		/// ExpBuilder.CreateChoice drops NotAllowed branches before calling this.
		/// </summary>
		internal ChoiceExp(Expression exp1, Expression exp2)
		{
			this.exp1 = exp1;
			this.exp2 = exp2;
		}

		public override Expression Visit(ExpVisitor visitor)
		{
			return visitor.OnChoice(this);
		}
	}
}
