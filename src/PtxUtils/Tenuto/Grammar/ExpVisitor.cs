namespace PtxUtils.Tenuto.Grammar
{
	/// <summary>
	/// Called back by Expression.Visit with the kind of the visited node.
	/// </summary>
	public interface ExpVisitor
	{
		Expression OnAttribute(AttributeExp exp);
		Expression OnElement(ElementExp exp);
		Expression OnSequence(SequenceExp exp);
		Expression OnChoice(ChoiceExp exp);
		Expression OnEpsilon();
		Expression OnNotAllowed();
	}
}
