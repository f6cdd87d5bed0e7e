/*
 * Rebuilds a grammar expression through the ExpCloner visitor, turning each attribute node into
 * NotAllowed, and stores the result on the expression so it is pruned only once.
 */
namespace PtxUtils.Tenuto.Verifier
{
    using Grammar;
    using Tenuto.Grammar.Util;

    public class AttPruner
    {
        private readonly AttPrunerImpl pruner;

        public AttPruner(ExpBuilder builder)
        {
            pruner = new AttPrunerImpl(builder);
        }
        
        public Expression prune(Expression exp)
        {
            // The stored result is reused by later calls from any AttPruner, whichever builder
            // that pruner holds.
            if (exp.attributePrunedExp == null)
            {
                exp.attributePrunedExp = exp.Visit(pruner);
            }
            return exp.attributePrunedExp;
        }

        private class AttPrunerImpl : ExpCloner
        {
            public AttPrunerImpl(ExpBuilder builder)
                : base(builder)
            {
            }

            public override Expression OnAttribute(AttributeExp exp)
            {
                return Expression.NotAllowed;
            }
        }
    }
}
