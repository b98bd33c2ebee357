/*
 * Plain data holders: one pairs a catch clause with its statement count, the other pairs a
 * condition string with a count.
 */
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace SourceModel
{
    public class SM_CatchBlock
    {
        public SM_CatchBlock(CatchClauseSyntax catchClause, int statementCount)
        {
            CatchClause = catchClause;
            StatementCount = statementCount;
        }

        public CatchClauseSyntax CatchClause { get; set; }

        public int StatementCount { get; set; }
    }

    public class SM_ConditionInfo
    {
        public string Condition { get; set; }

        public int Count { get; set; }
    }
}
