/*
 * Models one declared field. Its name and modifiers are read from the declaration at construction.
 * Its type is resolved lazily on the first call to IsFieldTypePrimitive or GetFieldType and cached
 * for later calls. Resolution takes the first syntax node under the declaration that resolves to a
 * primitive name or a model type through the owning class's project.
 */
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;

namespace SourceModel
{
    public class SM_Field : SM_SourceCodeArtifact
    {
        private FieldDeclarationSyntax _fieldDeclaration;

        private SM_Type _fieldType;
        private string _primitiveType = null;

        private SM_Type _parentClass;

        private bool _isFieldTypeGenerated = false;
        /// <summary>
        /// Starts true, so a field whose type never resolves reports primitive, with a null
        /// primitive name and a null model type.
        /// </summary>
        private bool _isPrimitiveType = true;

        /// <summary>
        /// Modifiers come from the whole declaration, so in `int a, b;` both fields share them
        /// while each gets its own name.
        /// </summary>
        public SM_Field(FieldDeclarationSyntax fieldDeclaration, VariableDeclaratorSyntax variableDeclarator, SM_Type parentClass)
        {
            _fieldDeclaration = fieldDeclaration;
            _parentClass = parentClass;

            //STEP 1: Get Name
            this.Name = Convert.ToString(variableDeclarator.Identifier.Value);
            SetAccessibility(fieldDeclaration.Modifiers);
            SetStaticModifier(fieldDeclaration.Modifiers);
            SetConstModifier(fieldDeclaration.Modifiers);
            SetReadOnlyModifier(fieldDeclaration.Modifiers);


        }

        /// <summary>
        /// Only the declaration's wrapper node is skipped; the declared type's nodes precede the
        /// declarators in document order, so they are tried first.
        /// </summary>
        private void GetFieldTypeInfo(FieldDeclarationSyntax fieldDeclaration)
        {
            foreach (var node in fieldDeclaration.DescendantNodes())
            {
                if (node is VariableDeclarationSyntax)
                    continue;
                else
                {
                    var retVal = ResolveType(node, _parentClass.GetNamespace().GetProject());
                    if (retVal != null && (retVal.IsPrimitive || retVal.Type != null))
                    {
                        if (retVal.IsPrimitive)
                        {
                            _isPrimitiveType = true;
                            _primitiveType = retVal.PrimitiveType;
                        }
                        else
                        {
                            _isPrimitiveType = false;
                            _fieldType = retVal.Type;
                        }
                        return;
                    }
                }
            }
        }

        internal bool IsFieldTypePrimitive()
        {
            if (_isFieldTypeGenerated)
                return _isPrimitiveType;
            else
            {
                GetFieldTypeInfo(_fieldDeclaration);
                _isFieldTypeGenerated = true;
                return _isPrimitiveType;
            }
        }

        internal SM_Type GetFieldType()
        {
            if (_isFieldTypeGenerated)
                return _fieldType;
            else
            {
                GetFieldTypeInfo(_fieldDeclaration);
                _isFieldTypeGenerated = true;
                return _fieldType;
            }
        }

        /// <summary>
        /// Reads the cache only: it stays null until IsFieldTypePrimitive or GetFieldType has run
        /// resolution.
        /// </summary>
        internal string GetFieldPrimitiveType()
        {
            return _primitiveType;
        }
    }
}
