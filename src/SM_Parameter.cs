/*
 * Models one method parameter and records its type either as a primitive type name or as a model
 * type, resolved through the project that owns the parameter's method.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;

namespace SourceModel
{
    public class SM_Parameter : SM_SourceCodeArtifact
    {
        private ParameterSyntax _parameterDec;
        private SM_Method _parentMethod;

        private SM_Type _parameterType;
        private bool _isPrimitiveType;
        private string _primitiveType;
        /// <summary>
        /// Walks the parameter's descendant syntax nodes in document order and keeps the first one
        /// that ResolveType maps to a primitive or a model type. If none resolves, the parameter
        /// counts as non-primitive, and both its type and its primitive name are null. The parent
        /// method's class, namespace and project must already be set.
        /// </summary>
        public SM_Parameter(ParameterSyntax pDec, SM_Method sMMethod)
        {
            _parameterDec = pDec;
            _parentMethod = sMMethod;
            Name = pDec.Identifier.Value.ToString();

            foreach (var node in _parameterDec.DescendantNodes())
            {
                var typeInfoObj = ResolveType(node, _parentMethod.GetClass().GetNamespace().GetProject());
                if (typeInfoObj != null && (typeInfoObj.IsPrimitive || typeInfoObj.Type != null))
                {
                    if (typeInfoObj.IsPrimitive)
                    {
                        _isPrimitiveType = true;
                        _primitiveType = typeInfoObj.PrimitiveType;
                    }
                    else
                    {
                        _isPrimitiveType = false;
                        _parameterType = typeInfoObj.Type;
                    }

                    break;
                }
            }
        }

        internal bool IsParameterTypePrimitive()
        {
            return _isPrimitiveType;
        }

        internal SM_Type GetParameterType()
        {
            return _parameterType;
        }

        internal string GetPrimitiveType()
        {
            return _primitiveType;
        }
    }
}
