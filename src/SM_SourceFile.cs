using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using System.Collections.Generic;
using System.Linq;

namespace SourceModel
{
    /// <summary>
    /// One source file of a project with the type declarations found in it.
    /// </summary>
    public class SM_SourceFile
    {
        private SM_Project _project;

        private List<BaseTypeDeclarationSyntax> _typeDeclarations = new List<BaseTypeDeclarationSyntax>();

        private bool _isFileProcessedForLoc = false;

        public SM_SourceFile(SM_Project project, BaseTypeDeclarationSyntax typeDeclaration)
        {
            _project = project;
            _typeDeclarations.Add(typeDeclaration);
        }

        internal void AddTypeDeclarationSyntaxNode(BaseTypeDeclarationSyntax typeDeclaration)
        {
            _typeDeclarations.Add(typeDeclaration);
        }

        internal List<BaseTypeDeclarationSyntax> GetTypeDeclarationNodes()
        {
            return _typeDeclarations;
        }

        public string GetFilename()
        {
            return _typeDeclarations[0].SyntaxTree.FilePath;
        }

        /// <summary>
        /// Every namespace declaration of the file, nested ones included.
        /// </summary>
        internal List<NamespaceDeclarationSyntax> CreateNamespaceInfo()
        {
            return _typeDeclarations[0].SyntaxTree.GetRoot().DescendantNodes().OfType<NamespaceDeclarationSyntax>().ToList();
        }

        /// <summary>
        /// The line count of the file; a final line break does not start another line.
        /// </summary>
        public int TotalFileLoc
        {
            get
            {
                TextLineCollection lines = _typeDeclarations[0].SyntaxTree.GetText().Lines;
                return lines.Count - (lines[lines.Count - 1].Span.IsEmpty ? 1 : 0);
            }
        }

        internal bool IsFileProcessedForLoc()
        {
            return _isFileProcessedForLoc;
        }

        internal void SetIsFileProcessedForLoc()
        {
            _isFileProcessedForLoc = true;
        }
    }
}
