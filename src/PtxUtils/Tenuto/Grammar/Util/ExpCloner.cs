namespace PtxUtils.Tenuto.Grammar.Util
{
	/// <summary>
	/// Rebuilds an expression through the given ExpBuilder, children first. Elements are kept
	/// as they are: their content is not entered.
	/// </summary>
	public class ExpCloner : ExpVisitor
	{
		protected readonly ExpBuilder builder;

		public ExpCloner(ExpBuilder builder)
		{
			this.builder = builder;
		}

		public virtual Expression OnAttribute(AttributeExp exp)
		{
			return builder.CreateAttribute(exp.name, exp.exp.Visit(this));
		}

		public Expression OnElement(ElementExp exp)
		{
			return exp;
		}

		public Expression OnSequence(SequenceExp exp)
		{
			return builder.CreateSequence(exp.exp1.Visit(this), exp.exp2.Visit(this));
		}

		public Expression OnChoice(ChoiceExp exp)
		{
			return builder.CreateChoice(exp.exp1.Visit(this), exp.exp2.Visit(this));
		}

		public Expression OnEpsilon()
		{
			return Expression.Epsilon;
		}

		public Expression OnNotAllowed()
		{
			return Expression.NotAllowed;
		}
	}
}
