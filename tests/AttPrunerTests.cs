/*
 * Tests the Tenuto grammar's AttPruner, which strips attribute branches out of an expression,
 * along with ExpBuilder's simplifications and ExpCloner. Three fixed expressions are built once
 * per test through one shared builder: elements a and b and attribute id, each with empty content.
 */
using PtxUtils.Tenuto;
using PtxUtils.Tenuto.Grammar;
using PtxUtils.Tenuto.Grammar.Util;
using PtxUtils.Tenuto.Verifier;
using Xunit;

namespace Tests
{
	public class AttPrunerTests
	{
		private readonly ExpBuilder b = new ExpBuilder();
		private readonly Expression a, bElem, id;

		public AttPrunerTests()
		{
			a = b.CreateElement(new XmlName("", "a"), Expression.Epsilon);
			bElem = b.CreateElement(new XmlName("", "b"), Expression.Epsilon);
			id = b.CreateAttribute(new XmlName("", "id"), Expression.Epsilon);
		}

		[Fact]
		public void Prune_DropsAttributeBranch()
		{
			// In choice(sequence(id, a), b) the attribute turns the first branch into NotAllowed.
			// The builder then drops a NotAllowed choice branch, which leaves the b element object
			// itself.
			var exp = b.CreateChoice(b.CreateSequence(id, a), bElem);
			Assert.Same(bElem, new AttPruner(b).prune(exp));
		}

		[Fact]
		public void Prune_Rules()
		{
			var pruner = new AttPruner(b);
			var seq = Assert.IsType<SequenceExp>(pruner.prune(b.CreateSequence(a, bElem)));
			Assert.Same(a, seq.exp1);
			Assert.Same(bElem, seq.exp2);
			Assert.Same(Expression.NotAllowed, pruner.prune(id));
			Assert.Same(Expression.Epsilon, pruner.prune(b.CreateChoice(id, Expression.Epsilon)));
			// An element's content is not entered.
			var withAtt = b.CreateElement(new XmlName("", "c"), id);
			Assert.Same(withAtt, pruner.prune(withAtt));
		}

		[Fact]
		public void Prune_CachesResult()
		{
			var pruner = new AttPruner(b);
			var exp = b.CreateSequence(a, bElem);
			var first = pruner.prune(exp);
			// The pruned result is stored on the expression's attributePrunedExp field, and the
			// next prune hands back that same object.
			Assert.Same(first, exp.attributePrunedExp);
			Assert.Same(first, pruner.prune(exp));
		}

		[Fact]
		public void Builder_Simplifies()
		{
			Assert.Same(a, b.CreateSequence(Expression.Epsilon, a));
			Assert.Same(a, b.CreateSequence(a, Expression.Epsilon));
			Assert.Same(Expression.NotAllowed, b.CreateSequence(a, Expression.NotAllowed));
			Assert.Same(a, b.CreateChoice(a, Expression.NotAllowed));
			Assert.IsType<ChoiceExp>(b.CreateChoice(a, bElem));
		}

		[Fact]
		public void Cloner_RebuildsAttribute()
		{
			var content = b.CreateSequence(a, bElem);
			var exp = b.CreateAttribute(new XmlName("u", "x"), content);
			// The clone is a new AttributeExp around a rebuilt sequence, but the leaf element
			// expressions inside it are the very same objects.
			var clone = Assert.IsType<AttributeExp>(exp.Visit(new ExpCloner(b)));
			Assert.NotSame(exp, clone);
			Assert.Equal(new XmlName("u", "x"), clone.name);
			var seq = Assert.IsType<SequenceExp>(clone.exp);
			Assert.NotSame(content, seq);
			Assert.Same(a, seq.exp1);
			Assert.Same(bElem, seq.exp2);
		}
	}
}
