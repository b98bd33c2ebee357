using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace SourceModel
{
    /// <summary>
    /// Type information for a local variable; nothing shown here sets these fields, so the getters
    /// return their defaults of false and null.
    /// </summary>
    public class SM_LocalVar : SM_SourceCodeArtifact
    {
        private SM_Method _parentMethod;

        private bool _isPrimitiveType;

        private SM_Type _varType;
        private string _primitiveType = null;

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
