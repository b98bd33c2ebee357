using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Linq;

namespace SourceModel
{
    /// <summary>
    /// Base of every named element of the model.
    /// </summary>
    public class SM_SourceCodeArtifact
    {
        public string Name { get; set; }

        /// <summary>
        /// The access keywords as written, such as "protected internal"; "private" when none is
        /// written.
        /// </summary>
        public string Accessibility { get; private set; } = "private";

        public bool IsStatic { get; private set; }

        public bool IsConst { get; private set; }

        public bool IsReadOnly { get; private set; }

        public string GetName()
        {
            return Name;
        }

        internal void SetAccessibility(SyntaxTokenList modifiers)
        {
            string access = "";
            foreach (SyntaxToken modifier in modifiers)
            {
                if (modifier.IsKind(SyntaxKind.PublicKeyword) || modifier.IsKind(SyntaxKind.PrivateKeyword) || modifier.IsKind(SyntaxKind.ProtectedKeyword) || modifier.IsKind(SyntaxKind.InternalKeyword))
                {
                    access = access.Equals("") ? modifier.Text : access + " " + modifier.Text;
                }
            }
            if (!access.Equals(""))
            {
                Accessibility = access;
            }
        }

        internal void SetStaticModifier(SyntaxTokenList modifiers)
        {
            IsStatic = modifiers.Any(SyntaxKind.StaticKeyword);
        }

        internal void SetConstModifier(SyntaxTokenList modifiers)
        {
            IsConst = modifiers.Any(SyntaxKind.ConstKeyword);
        }

        internal void SetReadOnlyModifier(SyntaxTokenList modifiers)
        {
            IsReadOnly = modifiers.Any(SyntaxKind.ReadOnlyKeyword);
        }

        /// <summary>
        /// Returns null when the node has no type. A built-in type is primitive and named by its
        /// keyword; any other type is looked up among the model types of all projects, and Type
        /// stays null where none matches.
        /// </summary>
        internal SM_ResolvedType ResolveType(SyntaxNode node, SM_Project project)
        {
            SemanticModel model = project.GetcompiledSource.GetSemanticModel(node.SyntaxTree);
            ITypeSymbol type = model.GetTypeInfo(node).Type ?? model.GetSymbolInfo(node).Symbol as ITypeSymbol;
            if (type == null)
            {
                return null;
            }
            SM_ResolvedType result = new SM_ResolvedType();
            if (IsPrimitive(type.SpecialType))
            {
                result.IsPrimitive = true;
                result.PrimitiveType = type.ToDisplayString();
                return result;
            }
            result.Type = FindModelType(type.OriginalDefinition, project);
            return result;
        }

        private static bool IsPrimitive(SpecialType specialType)
        {
            // Boolean through String are bool, char, the integral types, decimal, float, double and string.
            return specialType == SpecialType.System_Object || (specialType >= SpecialType.System_Boolean && specialType <= SpecialType.System_String);
        }

        /// <summary>
        /// True when the symbol is declared by the given declaration node.
        /// </summary>
        internal static bool IsDeclaredBy(ISymbol symbol, SyntaxNode declaration)
        {
            return symbol.OriginalDefinition.DeclaringSyntaxReferences.Any(x => x.SyntaxTree == declaration.SyntaxTree && x.Span == declaration.Span);
        }

        /// <summary>
        /// Matches the namespace by its full name and the type by the name its declaration gives.
        /// </summary>
        private static SM_Type FindModelType(ITypeSymbol type, SM_Project project)
        {
            if (type.ContainingNamespace == null)
            {
                return null;
            }
            string namespaceName = type.ContainingNamespace.ToDisplayString();
            foreach (SyntaxReference reference in type.DeclaringSyntaxReferences)
            {
                BaseTypeDeclarationSyntax declaration = reference.GetSyntax() as BaseTypeDeclarationSyntax;
                if (declaration == null)
                {
                    continue;
                }
                foreach (SM_Project aProject in project.GetAllProjectList())
                {
                    foreach (SM_Namespace nameSpace in aProject.GetAllNamespaces())
                    {
                        if (!nameSpace.GetName().Equals(namespaceName))
                        {
                            continue;
                        }
                        string typeName = nameSpace.GetName(declaration);
                        foreach (SM_Type aType in nameSpace.GetAllTypes())
                        {
                            if (aType.GetName().Equals(typeName))
                            {
                                return aType;
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
