using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using SourceModel.DSM;
using System.Collections.Generic;
using System.Linq;

namespace SourceModel
{
    /// <summary>
    /// A class, struct, interface or enum of a namespace. A partial type is one instance that holds
    /// all of its declarations, and every pass reads all of them.
    /// </summary>
    public class SM_Type : SM_SourceCodeArtifact
    {
        private List<BaseTypeDeclarationSyntax> _typeDeclarations = new List<BaseTypeDeclarationSyntax>();

        private SM_SourceFile _sourceFile;

        private SM_Namespace _namespace;

        private List<SM_Type> _superTypeList = new List<SM_Type>();

        private List<SM_Field> _fieldList = new List<SM_Field>();

        private List<SM_Method> _methodList = new List<SM_Method>();

        /// <summary>
        /// Other model types used as the types of fields, parameters and local variables, each
        /// once; the ref count list holds the same types with the count of their uses.
        /// </summary>
        private List<SM_Type> _associatedTypeList = new List<SM_Type>();

        private List<SM_RefCountType> _associatedTypeWithRefCountList = new List<SM_RefCountType>();

        //Types that have this type among their associated types.
        private List<SM_Type> _dependentTypeList = new List<SM_Type>();

        public SM_Type(BaseTypeDeclarationSyntax typeDeclaration, SM_SourceFile sourceFile, SM_Namespace nameSpace)
        {
            _typeDeclarations.Add(typeDeclaration);
            _sourceFile = sourceFile;
            _namespace = nameSpace;
            Name = nameSpace.GetName(typeDeclaration);
        }

        internal void AddTypeDeclaration(BaseTypeDeclarationSyntax typeDeclaration)
        {
            _typeDeclarations.Add(typeDeclaration);
        }

        public SM_Namespace GetNamespace()
        {
            return _namespace;
        }

        public SM_SourceFile GetSourceFile()
        {
            return _sourceFile;
        }

        /// <summary>
        /// The lines that the declarations span, summed over the declarations of a partial type.
        /// </summary>
        public int GetLoc()
        {
            int loc = 0;
            foreach (BaseTypeDeclarationSyntax typeDeclaration in _typeDeclarations)
            {
                FileLinePositionSpan span = typeDeclaration.GetLocation().GetLineSpan();
                loc += span.EndLinePosition.Line - span.StartLinePosition.Line + 1;
            }
            return loc;
        }

        public List<SM_Type> GetSuperTypesList()
        {
            return _superTypeList;
        }

        public List<SM_Field> GetFieldList()
        {
            return _fieldList;
        }

        public List<SM_Method> GetMethodList()
        {
            return _methodList;
        }

        public List<SM_Type> GetAssociatedTypeList()
        {
            return _associatedTypeList;
        }

        public List<SM_RefCountType> GetAssociatedTypeWithRefCountList()
        {
            return _associatedTypeWithRefCountList;
        }

        public List<SM_Type> GetDependentTypeList()
        {
            return _dependentTypeList;
        }

        /// <summary>
        /// LCOM over the methods of this type; an interface gives -1.
        /// </summary>
        public float GetLcom()
        {
            return new LCOM().Compute(_methodList, _typeDeclarations[0] is InterfaceDeclarationSyntax);
        }

        /// <summary>
        /// True when the symbol's declaration is one of this type's declarations.
        /// </summary>
        internal bool IsDeclaredBy(ISymbol symbol)
        {
            return _typeDeclarations.Any(x => IsDeclaredBy(symbol, x));
        }

        internal void PopulateHierarchyInfo()
        {
            foreach (BaseTypeDeclarationSyntax typeDeclaration in _typeDeclarations)
            {
                if (typeDeclaration.BaseList == null)
                {
                    continue;
                }
                foreach (BaseTypeSyntax baseType in typeDeclaration.BaseList.Types)
                {
                    SM_ResolvedType resolved = ResolveType(baseType.Type, _namespace.GetProject());
                    if (resolved != null && resolved.Type != null && !_superTypeList.Contains(resolved.Type))
                    {
                        _superTypeList.Add(resolved.Type);
                    }
                }
            }
        }

        /// <summary>
        /// A field for each declarator of each field declaration, and a method for each method
        /// declaration; members of nested types are left to those types.
        /// </summary>
        internal void CreateMethodInfo(Compilation compile)
        {
            foreach (TypeDeclarationSyntax typeDeclaration in _typeDeclarations.OfType<TypeDeclarationSyntax>())
            {
                SemanticModel semanticModel = compile.GetSemanticModel(typeDeclaration.SyntaxTree);
                foreach (MemberDeclarationSyntax member in typeDeclaration.Members)
                {
                    if (member is FieldDeclarationSyntax field)
                    {
                        foreach (VariableDeclaratorSyntax variable in field.Declaration.Variables)
                        {
                            _fieldList.Add(new SM_Field(field, variable, this));
                        }
                    }
                    else if (member is MethodDeclarationSyntax method)
                    {
                        _methodList.Add(new SM_Method(method, this, semanticModel));
                    }
                }
            }
        }

        /// <summary>
        /// Needs the fields and methods of every type, so it runs after CreateMethodInfo of all
        /// types.
        /// </summary>
        internal void CreateAdditionalInfo()
        {
            foreach (SM_Field field in _fieldList)
            {
                AddAssociatedType(field.GetFieldType());
            }
            foreach (SM_Method method in _methodList)
            {
                method.FindAccessedMembers();
                foreach (SM_Parameter parameter in method.GetParameterList())
                {
                    AddAssociatedType(parameter.GetParameterType());
                }
                foreach (SM_LocalVar localVar in method.GetLocalVarList())
                {
                    AddAssociatedType(localVar.GetVarType());
                }
            }
        }

        private void AddAssociatedType(SM_Type type)
        {
            if (type == null || type == this)
            {
                return;
            }
            foreach (SM_RefCountType association in _associatedTypeWithRefCountList)
            {
                if (association.Type == type)
                {
                    association.RefCount++;
                    return;
                }
            }
            _associatedTypeList.Add(type);
            _associatedTypeWithRefCountList.Add(new SM_RefCountType { Type = type, RefCount = 1 });
        }

        internal void CreateRemainingInfo()
        {
            foreach (SM_Type type in _associatedTypeList)
            {
                if (!type._dependentTypeList.Contains(this))
                {
                    type._dependentTypeList.Add(this);
                }
            }
        }
    }
}
