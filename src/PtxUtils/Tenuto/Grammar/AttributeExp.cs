namespace PtxUtils.Tenuto.Grammar
{
	/// <summary>
	/// An attribute named name whose value is exp.
	/// </summary>
	public class AttributeExp : Expression
	{
		public readonly XmlName name;
		public readonly Expression exp;

		internal AttributeExp(XmlName name, Expression exp)
		{
			this.name = name;
			this.exp = exp;
		}

		public override Expression Visit(ExpVisitor visitor)
		{
			return visitor.OnAttribute(this);
		}
	}
}
