/*
 * Wraps one project file. LoadProject opens it through MSBuild and Roslyn and compiles it.
 * GenerateSourceModel groups type declarations by file and builds the namespaces and their types.
 * GenerateSourceModelSecondPass then fills in hierarchy, method and remaining type data across all
 * namespaces. Load failures are recorded in error fields and reported by a false return instead of
 * being thrown, and an optional BackgroundWorker receives progress and can cancel model
 * generation.
 */
using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.Build.Evaluation;
using System.Linq;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System.ComponentModel;
using Microsoft.Build.Exceptions;
using Wellarex.Utils;
using Microsoft.CodeAnalysis.MSBuild;
using SourceModel.DSM;

namespace SourceModel
{
    public class SM_Project : IDisposable
    {
        private Microsoft.CodeAnalysis.Project _roslynProject;
        private Compilation _compiledSource;
        private string _prjFullName;
        private List<SM_SourceFile> _sourceFiles = new List<SM_SourceFile>();
        private List<SM_Namespace> _namespaceList = new List<SM_Namespace>();
        /// <summary>
        /// Optional; when null, progress is not reported and cancellation is never seen.
        /// </summary>
        private BackgroundWorker _worker = null;
        /// <summary>
        /// MSBuild collection that loaded the project; UnloadProject needs LoadProject to have run
        /// first, because the collection is created only there.
        /// </summary>
        private ProjectCollection _coll;
        private string _errorMsg;
        private string _exceptionType;
        private string _errorHelpKeyword;
        private SM_ProjectList _allProjectList;
        /// <summary>
        /// Position in the project dependency matrix; -1 until SetDsMindex is called.
        /// </summary>
        private int _dsmIndex = -1;
        private List<SM_RefCountPrj> _fanOutPrjWithRefCountList = new List<SM_RefCountPrj>();
        private double _totalFileLoc;
        /// <summary>
        /// Guards _totalFileLoc so the per-file sum is computed only once.
        /// </summary>
        private bool _isTotalLocComputed = false;
        /// <summary>
        /// File paths of the projects this one references; null until LoadProject gets as far as
        /// PopulateReferencedProjects.
        /// </summary>
        private List<string> _referencedProjects;

        private bool _disposedValue; // To detect redundant calls
        internal SM_Project(string projectName, SM_ProjectList sMProjectList)
        {
            _prjFullName = projectName;
            _allProjectList = sMProjectList;
            IsReferencedProject = false;
        }

        /// <summary>
        /// Any exception makes it return false after storing the message.
        /// InvalidProjectFileException also records its help keyword and a distinct exception type.
        /// _errorMsg is cleared first, so a successful retry reports no stale error.
        /// </summary>
        public bool LoadProject()
        {
            try
            {
                Logger.getInstance().log("Loading project " + _prjFullName + " ...", LogMsgType.INFORMATIVE, "", TelemetrySource.DOTNETLIB);
                _errorMsg = null;
                _coll = new ProjectCollection();
                _coll.LoadProject(_prjFullName);

                Logger.getInstance().log("Loading Roslyn object ...", LogMsgType.INFORMATIVE, "", TelemetrySource.DOTNETLIB); 
                SM_GetRoslynObjects sM_GetRoslynObjects = new SM_GetRoslynObjects();
                _roslynProject = sM_GetRoslynObjects.GetRoslynProject(_prjFullName);

                Logger.getInstance().log("Loading compiled code ...", LogMsgType.INFORMATIVE, "", TelemetrySource.DOTNETLIB);
                _compiledSource = sM_GetRoslynObjects.GetCompiledCode(_roslynProject);

                Name = _roslynProject.Name;

                Logger.getInstance().log("Identifying referenced projects ...", LogMsgType.INFORMATIVE, "", TelemetrySource.DOTNETLIB);
                PopulateReferencedProjects(_roslynProject);

                Logger.getInstance().log("Project loaded successfully.", LogMsgType.INFORMATIVE, "", TelemetrySource.DOTNETLIB); 

            }
            catch (InvalidProjectFileException e)
            {
                _exceptionType = ExceptionTypes.ExInvalidProject;
                _errorHelpKeyword = e.HelpKeyword;
                _errorMsg = e.Message;
                return false;
            }
            catch (Exception e)
            {
                _exceptionType = ExceptionTypes.ExUnknown;
                _errorMsg = e.Message;
                string innerMsg = e.InnerException != null ? e.InnerException.Message : "";
                Logger.getInstance().log(e.Message + " InnerMsg: " + innerMsg + "StackTrace: " + e.StackTrace, LogMsgType.ERROR, "", TelemetrySource.DOTNETLIB);
                // This inner message, from a dictionary insert, is matched literally so that a
                // hint about duplicate project references can be logged.
                if (innerMsg.Equals("An item with the same key has already been added."))
                {
                    Logger.getInstance().log("It seems that the .csproj file contains duplicate references to a project; please remove the duplicate reference(s) by editing the 'ProjectReference' tag in the .csproj file manually.", LogMsgType.ERROR, "", TelemetrySource.DOTNETLIB);
                }
                return false;
            }
            return true;

        }

        /// <summary>
        /// Maps each reference's project id to the matching solution project and keeps that
        /// project's file path; a reference with no matching project is skipped.
        /// </summary>
        private void PopulateReferencedProjects(Microsoft.CodeAnalysis.Project currProject)
        {
            _referencedProjects = new List<string>();
            foreach (var pr in currProject.ProjectReferences)
            {
                foreach (var item in currProject.Solution.Projects)
                {
                    if (item.Id.Id == pr.ProjectId.Id)
                    {
                        _referencedProjects.Add(item.FilePath);
                    }
                }
            }
        }

        public string GetErrorMessage()
        {
            return _errorMsg;
        }

        /// <summary>
        /// Takes class, interface, enum and struct declarations at any depth, nested ones included,
        /// and groups them by the tree's file path. One SM_SourceFile is created per file, on its
        /// first declaration, so files without such declarations get none.
        /// </summary>
        private void LoadSourceFiles()
        {
            foreach (SyntaxTree tree in _compiledSource.SyntaxTrees)
            {
                foreach (BaseTypeDeclarationSyntax item in tree.GetRoot().DescendantNodesAndSelf().Where(x => x.IsKind(SyntaxKind.ClassDeclaration) || x.IsKind(SyntaxKind.InterfaceDeclaration) || x.IsKind(SyntaxKind.EnumDeclaration) || x.IsKind(SyntaxKind.StructDeclaration)))
                {
                    SM_SourceFile sM_SourceFile = FindSourceFile(_sourceFiles, item);
                    if (sM_SourceFile == null)
                    {
                        _sourceFiles.Add(new SM_SourceFile(this, item));
                    }
                    else
                    {
                        sM_SourceFile.AddTypeDeclarationSyntaxNode(item);
                    }
                }
            }
        }

        private SM_SourceFile FindSourceFile(List<SM_SourceFile> sourceFiles, BaseTypeDeclarationSyntax cls)
        {
            foreach (SM_SourceFile sourceFile in sourceFiles)
            {
                if (sourceFile.GetFilename().Equals(cls.SyntaxTree.FilePath))
                {
                    return sourceFile;
                }
            }
            return null;
        }

        public void SetBackgroundWorker(BackgroundWorker backgroundWorker)
        {
            _worker = backgroundWorker;
        }

        public bool GenerateSourceModel()
        {
            // Progress from 0 to 20 stands for parsing, and progress from 20 to 100 for namespace
            // creation.
            int maxParseProgress = 20;

            LoadSourceFiles();

            // Order matters: files must be loaded before ParseFiles checks for them, and
            // namespaces are built only if that check passes.
            bool isSuccess = ParseFiles(maxParseProgress);

            ReportProgress(maxParseProgress);

            if (isSuccess)
            {
                isSuccess = StartSourceModelGeneration(maxParseProgress);
            }


            return isSuccess;
        }

        public List<string> GetReferencedProjectList()
        {
            return _referencedProjects;
        }

        public Compilation GetcompiledSource
        {
            get
            {
                return _compiledSource;
            }
        }

        /// <summary>
        /// Returns false as soon as cancellation stops a file, before any types are created.
        /// </summary>
        private bool StartSourceModelGeneration(int minProgress)
        {
            foreach (SM_SourceFile sourceFile in _sourceFiles)
            {
                if (!CreateNamespaceInfo(sourceFile, minProgress))
                {
                    return false;
                }
            }

            // This is called only after every file has been registered with its namespaces, so
            // that CreateTypeInfo scans all files of each namespace.
            return CreateNamespaceDescendentInfo();
        }

        /// <summary>
        /// Progress runs from minProgress to 100 within each file: with 20 and four declarations it
        /// reports 40, 60, 80 and 100 using integer division. An empty declaration list skips the
        /// loop, so no division by zero occurs.
        /// </summary>
        private bool CreateNamespaceInfo(SM_SourceFile cunit, int minProgress)
        {
            List<NamespaceDeclarationSyntax> namespaceDeclarationList = cunit.CreateNamespaceInfo();
            int taskCount = 0;
            foreach (NamespaceDeclarationSyntax nameSpace in namespaceDeclarationList)
            {
                if (IsCancellationPending())
                {
                    return false;
                }

                bool isEntityExist = false;
                foreach (SM_Namespace nameSpaceObj in _namespaceList)
                {
                    // Namespaces are matched by the full name text, so declarations of one
                    // namespace across files share a single SM_Namespace.
                    if (nameSpaceObj.GetName().Equals(nameSpace.Name.ToString()))
                    {
                        nameSpaceObj.AddNamespaceDeclation(nameSpace, cunit);
                        isEntityExist = true;
                    }
                }
                if (!isEntityExist)
                {
                    SM_Namespace sM_Namespace = new SM_Namespace(nameSpace, cunit, this);
                    _namespaceList.Add(sM_Namespace);
                }

                taskCount++;

                int progress = minProgress + ((taskCount * (100 - minProgress)) / namespaceDeclarationList.Count);
                ReportProgress(progress);
            }
            return true;
        }

        /// <summary>
        /// Cancellation is checked before each namespace, and returning false leaves the later
        /// namespaces without types.
        /// </summary>
        private bool CreateNamespaceDescendentInfo()
        {
            foreach (SM_Namespace nameSpaceObj in _namespaceList)
            {
                if (IsCancellationPending())
                {
                    return false;
                }
                nameSpaceObj.CreateTypeInfo();
            }
            return true;
        }

        private void ShowNamespaceList()
        {
            string str = "Namespaces:";
            foreach (SM_Namespace nameSpaceObj in _namespaceList)
            {
                str = str + " ";
                str = str + nameSpaceObj.GetName();
            }
        }

        private bool ParseFiles(int maxParseProgress)
        {
            // Succeeds only if at least one file with a type declaration was found.
            if (_sourceFiles.Count == 0)
            {
                Logger.getInstance().log("Wellarex - Parsing Files - No source files found in project " + Name);
                return false;
            }
            return true;
        }

        private bool IsCancellationPending()
        {
            if (_worker != null && _worker.CancellationPending)
            {
                return true;
            }
            return false;
        }

        private void ReportProgress(int progress)
        {
            if (_worker != null)
            {
                _worker.ReportProgress(progress);
            }
        }

        public string Name { get; set; }

        public bool IsReferencedProject { get; set; }

        public List<SM_Namespace> GetAllNamespaces()
        {
            return this._namespaceList;
        }

        public void UnloadProject()
        {
            _coll.UnloadAllProjects();
        }

        public string GetExceptionType()
        {
            return _exceptionType;
        }

        public string GetErrorHelpKeyword()
        {
            return _errorHelpKeyword;
        }

        internal List<SM_Project> GetAllProjectList()
        {
            return _allProjectList.GetAllProjectList();
        }

        public SM_ProjectList GetProjectList()
        {
            return _allProjectList;
        }

        public void SetDsMindex(int index)
        {
            _dsmIndex = index;
        }

        /// <summary>
        /// Does the same as SM_Namespace.PopulateDsmArray one level up. Each reference from any
        /// type to a type in another project raises that project's count, or adds the project with
        /// count 1 and the index it has at that moment. SetDsMindex must therefore run on all
        /// projects first. The list is never cleared.
        /// </summary>
        public void PopulateDsmArray()
        {
            foreach (SM_Namespace item in _namespaceList)
            {
                foreach (SM_Type type in item.GetAllTypes())
                {
                    foreach (var refType in type.GetAssociatedTypeWithRefCountList())
                    {
                        bool isContains = false;
                        foreach (SM_RefCountPrj association in _fanOutPrjWithRefCountList)
                        {
                            if (association.RefferedPrj.Equals(refType.Type.GetNamespace().GetProject()))
                            {
                                association.RefCount++;
                                isContains = true;
                            }
                        }
                        if (!isContains && !(refType.Type.GetNamespace().GetProject().Equals(this)))
                        {
                            SM_RefCountPrj sM_RefCountPrj = new SM_RefCountPrj();
                            sM_RefCountPrj.RefferedPrj = refType.Type.GetNamespace().GetProject();
                            sM_RefCountPrj.RefIndex = sM_RefCountPrj.RefferedPrj.GetDsmIndex();
                            sM_RefCountPrj.RefCount = 1;
                            _fanOutPrjWithRefCountList.Add(sM_RefCountPrj);
                        }
                    }

                }
            }
        }

        //Invoke this method after the solution is loaded, e.g., during MS VisualStudio extension generation metrics computation for the roslyn solution. 
        public List<string> GetDependentProjectList(Solution solution)
        {
            var depProj = new List<string>();
            // Returns the file paths of solution projects that reference this one, or an empty
            // list when this project's file is not in the solution; needs _roslynProject from
            // LoadProject.
            var currentProjectId = GetCurrentProjectIdFromSolution(solution);
            if (currentProjectId == null)
            {
                return depProj;
            }

            foreach (var aProject in solution.Projects)
            {
                foreach (var pRef in aProject.ProjectReferences)
                {
                    if (pRef.ProjectId == currentProjectId)
                    {
                        depProj.Add(aProject.FilePath);
                    }
                }
            }
            return depProj;
        }

        /// <summary>
        /// Compares file paths with ordinal string equality; returns null when no project matches.
        /// </summary>
        private ProjectId GetCurrentProjectIdFromSolution(Solution solution)
        {
            foreach (var item in solution.Projects)
            {
                if (item.FilePath.Equals(_roslynProject.FilePath))
                {
                    return item.Id;
                }
            }
            return null;
        }

        public string GetProjectPath()
        {
            return _prjFullName;
        }

        public int GetDsmIndex()
        {
            return _dsmIndex;
        }

        public List<SM_RefCountPrj> GetfanOutWithRefCountList()
        {
            return _fanOutPrjWithRefCountList;
        }

        /// <summary>
        /// Every namespace finishes CreateAdditionalTypeInfo before any namespace runs
        /// CreateRemainingInfo, so that last step sees the additional info of all types in the
        /// project.
        /// </summary>
        public void GenerateSourceModelSecondPass()
        {
            foreach (SM_Namespace item in _namespaceList)
            {
                item.CreateAdditionalTypeInfo(_compiledSource);
            }

            foreach (SM_Namespace item in _namespaceList)
            {
                item.CreateRemainingInfo();
            }
        }
        /// <summary>
        /// Adds each file's LOC once: a flag on SM_SourceFile skips files already counted through
        /// another type or namespace, and the total is cached after the first call. Files holding
        /// no type in any namespace list are not counted, and the flag stays set on the file
        /// afterwards.
        /// </summary>
        public double GetFileLoc()
        {
            if (!_isTotalLocComputed)
            {
                _totalFileLoc = 0;
                foreach (SM_Namespace item in _namespaceList)
                {

                    foreach (SM_Type type in item.GetAllTypes())
                    {

                        SM_SourceFile sourceFile = type.GetSourceFile();
                        if (!sourceFile.IsFileProcessedForLoc())
                        {
                            _totalFileLoc += sourceFile.TotalFileLoc;
                            sourceFile.SetIsFileProcessedForLoc();
                        }


                    }
                }
                _isTotalLocComputed = true;
            }
            return _totalFileLoc;
        }

        #region IDisposable Support

        /// <summary>
        /// The collection is disposed at most once, and only when called with disposing set to
        /// true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _coll?.Dispose();
                }
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
