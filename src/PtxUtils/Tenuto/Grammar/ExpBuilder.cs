namespace PtxUtils.Tenuto.Grammar
{
	/// <summary>
	/// Creates expressions, simplifying NotAllowed and Epsilon away as it builds.
	/// </summary>
	public class ExpBuilder
	{
		/// <summary>
		/// NotAllowed on either side gives NotAllowed; Epsilon on either side gives the other side.
		/// </summary>
		public Expression CreateSequence(Expression exp1, Expression exp2)
		{
			if (exp1 == Expression.NotAllowed || exp2 == Expression.NotAllowed)
				return Expression.NotAllowed;
			if (exp1 == Expression.Epsilon)
				return exp2;
			if (exp2 == Expression.Epsilon)
				return exp1;
			return new SequenceExp(exp1, exp2);
		}

		/// <summary>
		/// NotAllowed on either side gives the other side.
		/// </summary>
		public Expression CreateChoice(Expression exp1, Expression exp2)
		{
			if (exp1 == Expression.NotAllowed)
				return exp2;
			if (exp2 == Expression.NotAllowed)
				return exp1;
			return new ChoiceExp(exp1, exp2);
		}

		public Expression CreateAttribute(XmlName name, Expression exp)
		{
			return new AttributeExp(name, exp);
		}

		public Expression CreateElement(XmlName name, Expression exp)
		{
			return new ElementExp(name, exp);
		}
	}
}
