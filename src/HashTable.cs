/*
 * Keeps one static map from syntax nodes to model types, shared by all callers. Add keeps the
 * first type stored for a node and ignores later ones, and Query only reports whether a node is
 * present.
 */
using Microsoft.CodeAnalysis;
using System.Collections.Generic;

namespace SourceModel
{
    internal class HashTable
    {
        internal static bool Query(SyntaxNode node)
        {
            if (_hashTable.ContainsKey(node))
            {
                return true;
            }
            return false;
        }

        internal static void Add(SyntaxNode node, SM_Type result)
        {
            if (!_hashTable.ContainsKey(node))
            {
                _hashTable.Add(node, result);
            }
        }

        private static Dictionary<SyntaxNode, SM_Type> _hashTable = new Dictionary<SyntaxNode, SM_Type>();
    }
}
