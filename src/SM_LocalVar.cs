using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace SourceModel
{
    /// <summary>
    /// Type information for a local variable, resolved to either a primitive type name or a model
    /// type; a `var` resolves to the inferred type.
    /// </summary>
    public class SM_LocalVar : SM_SourceCodeArtifact
    {
        private SM_Method _parentMethod;

        private bool _isPrimitiveType;

        private SM_Type _varType;
        private string _primitiveType = null;

        public SM_LocalVar(VariableDeclaratorSyntax variableDeclarator, SM_Method parentMethod)
        {
            _parentMethod = parentMethod;
            Name = variableDeclarator.Identifier.ValueText;

            // As for a parameter, the first node of the declared type that resolves sets the type.
            VariableDeclarationSyntax declaration = (VariableDeclarationSyntax)variableDeclarator.Parent;
            foreach (SyntaxNode node in declaration.Type.DescendantNodesAndSelf())
            {
                SM_ResolvedType resolved = ResolveType(node, _parentMethod.GetClass().GetNamespace().GetProject());
                if (resolved != null && (resolved.IsPrimitive || resolved.Type != null))
                {
                    _isPrimitiveType = resolved.IsPrimitive;
                    _primitiveType = resolved.PrimitiveType;
                    _varType = resolved.Type;
                    break;
                }
            }
        }

        internal bool IsVarTypePrimitive()
        {
            return _isPrimitiveType;
        }

        internal SM_Type GetVarType()
        {
            return _varType;
        }

        internal string GetVarPrimitiveType()
        {
            return _primitiveType;
        }
    }
}
