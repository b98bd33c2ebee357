/*
 * Models one method declaration of a type. The constructor reads the name, the access and static
 * modifiers, the parameters and every declared local variable straight from the syntax. The lists
 * of called methods and accessed fields stay empty until FindAccessedMembers runs.
 * SM_Type.CreateAdditionalInfo calls it once every type has its fields and methods, since the
 * search compares against the parent type's field and method lists.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.Collections.Generic;
using System.Linq;

namespace SourceModel
{
    /// <summary>
    /// A method of a type with its parameters and local variables, and, once its type has
    /// called FindAccessedMembers, the fields and methods of that type that it uses.
    /// </summary>
    public class SM_Method : SM_SourceCodeArtifact
    {
        private MethodDeclarationSyntax _methodDeclaration;

        private SM_Type _parentClass;

        /// <summary>
        /// This is the model of this declaration's own syntax tree, which can differ between the
        /// methods of a partial type; GetSymbolInfo needs nodes from that same tree.
        /// </summary>
        private SemanticModel _semanticModel;

        private List<SM_Parameter> _parameterList = new List<SM_Parameter>();

        private List<SM_LocalVar> _localVarList = new List<SM_LocalVar>();

        private List<SM_Method> _calledMethodList = new List<SM_Method>();

        private List<SM_Field> _accessedFieldList = new List<SM_Field>();

        public SM_Method(MethodDeclarationSyntax methodDeclaration, SM_Type parentClass, SemanticModel semanticModel)
        {
            _methodDeclaration = methodDeclaration;
            _parentClass = parentClass;
            _semanticModel = semanticModel;
            // This is the bare identifier, so overloads share one Name; calls are matched by
            // declaration, not by name.
            Name = methodDeclaration.Identifier.ValueText;
            SetAccessibility(methodDeclaration.Modifiers);
            SetStaticModifier(methodDeclaration.Modifiers);

            foreach (ParameterSyntax parameter in methodDeclaration.ParameterList.Parameters)
            {
                _parameterList.Add(new SM_Parameter(parameter, this));
            }
            // Locals anywhere in the body count, including inside lambdas and local functions, and
            // a declaration such as "int a, b;" gives two entries. Foreach, out and pattern
            // variables are not local declaration statements, so they are left out.
            foreach (LocalDeclarationStatementSyntax localDeclaration in methodDeclaration.DescendantNodes().OfType<LocalDeclarationStatementSyntax>())
            {
                foreach (VariableDeclaratorSyntax variable in localDeclaration.Declaration.Variables)
                {
                    _localVarList.Add(new SM_LocalVar(variable, this));
                }
            }
        }

        public SM_Type GetClass()
        {
            return _parentClass;
        }

        public List<SM_Parameter> GetParameterList()
        {
            return _parameterList;
        }

        public List<SM_LocalVar> GetLocalVarList()
        {
            return _localVarList;
        }

        public List<SM_Method> GetCalledMethodList()
        {
            return _calledMethodList;
        }

        public List<SM_Field> GetAccessedFields()
        {
            return _accessedFieldList;
        }

        /// <summary>
        /// Collects the fields of its type that the declaration names and the methods of its type
        /// that it invokes; an overload is told apart by its declaration.
        /// </summary>
        internal void FindAccessedMembers()
        {
            foreach (SyntaxNode node in _methodDeclaration.DescendantNodes())
            {
                if (!(node is IdentifierNameSyntax) && !(node is InvocationExpressionSyntax))
                {
                    continue;
                }
                // Symbol is null when the node cannot be bound to a single symbol, and such a node
                // matches neither branch.
                ISymbol symbol = _semanticModel.GetSymbolInfo(node).Symbol;
                if (symbol is IFieldSymbol && _parentClass.IsDeclaredBy(symbol.ContainingType))
                {
                    // Fields are found by name, which is unique within the type.
                    SM_Field field = _parentClass.GetFieldList().FirstOrDefault(x => x.Name.Equals(symbol.Name));
                    if (field != null && !_accessedFieldList.Contains(field))
                    {
                        _accessedFieldList.Add(field);
                    }
                }
                else if (symbol is IMethodSymbol && node is InvocationExpressionSyntax)
                {
                    // Methods are taken only from invocation nodes. The called name inside an
                    // invocation is also an identifier and would otherwise be seen twice, and a
                    // method named without a call, such as a delegate, is not recorded. Methods of
                    // other types never match, and a recursive call puts the method in its own
                    // list.
                    foreach (SM_Method method in _parentClass.GetMethodList())
                    {
                        if (IsDeclaredBy(symbol, method._methodDeclaration) && !_calledMethodList.Contains(method))
                        {
                            _calledMethodList.Add(method);
                        }
                    }
                }
            }
        }
    }
}
