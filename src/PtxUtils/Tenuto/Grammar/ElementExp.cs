namespace PtxUtils.Tenuto.Grammar
{
	/// <summary>
	/// An element named name whose content is exp.
	/// </summary>
	public class ElementExp : Expression
	{
		public readonly XmlName name;
		public readonly Expression exp;

		internal ElementExp(XmlName name, Expression exp)
		{
			this.name = name;
			this.exp = exp;
		}

		public override Expression Visit(ExpVisitor visitor)
		{
			return visitor.OnElement(this);
		}
	}
}
