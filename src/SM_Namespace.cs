/*
 * Models one namespace of a project: it gathers every source file that declares the namespace,
 * builds the types found there, and derives namespace metrics from those types. The project
 * registers files first, then calls CreateTypeInfo, then CreateAdditionalTypeInfo and
 * CreateRemainingInfo, and the metric methods read the type relations those passes fill in.
 * Coupling lists, associated namespaces and cohesion are computed on first request and cached in
 * fields, so later changes to the types are not reflected. The cohesion step groups related types
 * into connected components, and getResponsibleClasses_FC_LCC and
 * GetDisconnectedSubGraphComponents read those components afterwards.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using SourceModel.DSM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SourceModel
{
    public class SM_Namespace : SM_SourceCodeArtifact
    {
        //This list is used to hold the dependency information.
        private List<SM_Type> _caIncomingDepList;

        //This list is used to hold the dependency information. 
        private List<SM_Type> _ceOutgoingDepList;

        /// <summary>
        /// Other namespaces used by this namespace's types; built once by GetAssociatedNamespaces.
        /// </summary>
        private List<SM_Namespace> _associatedNamespaceList;

        /// <summary>
        /// Every file holding a declaration of this namespace; one file can sit in the lists of
        /// several namespaces.
        /// </summary>
        private List<SM_SourceFile> _sourceFileList = new List<SM_SourceFile>();

        private List<SM_Type> _typeList = new List<SM_Type>();

        private SM_Project _project;

        /// <summary>
        /// Position of this namespace in the dependency matrix; -1 until SetDsMindex is called.
        /// </summary>
        private int _indexDsm = -1;

        /// <summary>
        /// One entry per other namespace this namespace refers to, with the number of references;
        /// filled by PopulateDsmArray.
        /// </summary>
        private List<SM_RefCountNs> _fanOutNsWithRefCountList = new List<SM_RefCountNs>();

        //This value represents the Lack of Code Cohesion metric. 
        private float _lcc = -2;

        /// <summary>
        /// Filled only as a side effect of GetAssociatedNamespaces: the type that first brought in
        /// each newly seen namespace.
        /// </summary>
        private List<SM_Type> _typeListReferringOtherNs = new List<SM_Type>();

        /// <summary>
        /// Text form of the components, for example "[A, B], [C]."; null until ComputeLcc runs with
        /// two or more types.
        /// </summary>
        private string _disconnectedSubGraphComponents;

        /// <summary>
        /// Connected components from the last ComputeLcc; null if it has not run or returned early
        /// for zero or one type.
        /// </summary>
        private List<List<SM_Type>> _mergedListList;
        /// <summary>
        /// Name is the declared name as written, so a dotted name such as A.B stays one string;
        /// later files declaring the same name are added through AddNamespaceDeclation.
        /// </summary>
        public SM_Namespace(NamespaceDeclarationSyntax namespaceDecl, SM_SourceFile sourceFile, SM_Project project)
        {
            _sourceFileList.Add(sourceFile);
            Name = Convert.ToString(namespaceDecl.Name);
            _project = project;
        }

        /// <summary>
        /// The declaration node is not kept, only the file; CreateTypeInfo rescans the whole file
        /// later.
        /// </summary>
        internal void AddNamespaceDeclation(NamespaceDeclarationSyntax nameDecl, SM_SourceFile sourceFile)
        {
            _sourceFileList.Add(sourceFile);
        }

        /// <summary>
        /// Must run after every file has been registered. Each type declaration in each file is
        /// matched by its GetName key against types already made: a match receives the extra
        /// declaration (for example another part of a partial class), and otherwise a new SM_Type
        /// is created.
        /// </summary>
        internal void CreateTypeInfo()
        {
            foreach (SM_SourceFile sourceFile in _sourceFileList)
            {
                foreach (BaseTypeDeclarationSyntax typeDecl in sourceFile.GetTypeDeclarationNodes())
                {

                    SM_Type typeExisting = GetTypeByName(typeDecl);

                    if (typeExisting == null)
                    {
                        //Check the namespace of the declaration to avoid duplicates
                        //This is particularly important for funq (a single file contains
                        //many namespaces, and sometimes types are included). 
                        var typeNamespace = GetNamespaceNameOfType(typeDecl);
                        // A file registered under several namespaces yields all of their types, so
                        // this filter keeps each new type in the namespace that encloses it; types
                        // declared outside any namespace also pass.
                        if ((String.IsNullOrEmpty(typeNamespace)) || (typeNamespace.Equals(this.Name)))
                        {
                            SM_Type type = new SM_Type(typeDecl, sourceFile, this);
                            _typeList.Add(type);
                        }
                    }
                    else
                    {
                        typeExisting.AddTypeDeclaration(typeDecl);
                    }
                }
            }
        }

        /// <summary>
        /// Ancestors runs from the nearest node outward, so the first match is the innermost
        /// enclosing namespace; a declaration B nested inside A gives "B".
        /// </summary>
        private string GetNamespaceNameOfType(BaseTypeDeclarationSyntax typeDecl)
        {
            foreach (NamespaceDeclarationSyntax namespaceDecl in typeDecl.Ancestors().OfType<NamespaceDeclarationSyntax>())
            {
                return namespaceDecl.Name.ToString(); 
            }
            return string.Empty;
        }


        /// <summary>
        /// Null until the outgoing count has been computed, for example by GetInstabilityMetric.
        /// </summary>
        public List<SM_Type> getCe_outgoingDependencies()
        {
            return _ceOutgoingDepList;
        }

        /// <summary>
        /// Null until the incoming count has been computed, for example by GetInstabilityMetric.
        /// </summary>
        public List<SM_Type> getCa_incomingDependencies()
        {
            return _caIncomingDepList;
        }

        /// <summary>
        /// Two passes: every type gets hierarchy and method info before any type runs
        /// CreateAdditionalInfo, so that step can rely on it for all types of this namespace.
        /// </summary>
        internal void CreateAdditionalTypeInfo(Compilation compile)
        {
            foreach (SM_Type type in _typeList)
            {
                type.PopulateHierarchyInfo();
                type.CreateMethodInfo(compile);
            }

            foreach (SM_Type type in _typeList)
            {
                type.CreateAdditionalInfo();
            }
        }

        /// <summary>
        /// Linear search by the GetName key; returns null when no type has that name.
        /// </summary>
        private SM_Type GetTypeByName(BaseTypeDeclarationSyntax typeDecl)
        {
            String declName = GetName(typeDecl);

            foreach (SM_Type type in _typeList)
            {
                if (type.GetName().Equals(declName))
                {
                    return type;
                }
            }
            return null;
        }

        //We need method for our own reasons. When a single file contains many classes with generic arguments (e.g., unity), Roslyn's mechanism is returning the same syntax node
        //for all classes without generic arguments, failing to create multiple syntax nodes (although it returns multiple nodes when there is a generic argument). 
        //Our wrapper method GetName below works around this limitation. 
        internal String GetName(BaseTypeDeclarationSyntax typeDeclaration)
        {
            // Only classes get a suffix: class Map<K, V> yields "Map<K,V>", made of the parameter
            // names with commas and no spaces, while structs, interfaces and enums keep the bare
            // identifier.
            var className = typeDeclaration.Identifier.Value.ToString();
            if (typeDeclaration is ClassDeclarationSyntax)
            {
                ClassDeclarationSyntax classDecl = (ClassDeclarationSyntax)typeDeclaration;
                var argumentList = "";
                if (classDecl.TypeParameterList != null)
                {
                    foreach (TypeParameterSyntax argument in classDecl.TypeParameterList.Parameters)
                    {
                        if (argument != null)
                        {
                            if (!argumentList.Equals(""))
                            {
                                argumentList += ",";
                            }
                            argumentList = argumentList + argument.Identifier;
                        }
                    }
                }
                if (!argumentList.Equals(""))
                {
                    className = className + "<" + argumentList + ">";
                }
            }
            return className;
        }

        public List<SM_Type> GetAllTypes()
        {
            return _typeList;
        }

        public SM_Project GetProject()
        {
            return _project;
        }

        /// <summary>
        /// Third pass; SM_Project runs it only after CreateAdditionalTypeInfo has finished for
        /// every namespace.
        /// </summary>
        internal void CreateRemainingInfo()
        {
            foreach (SM_Type type in _typeList)
            {
                type.CreateRemainingInfo();
            }
        }

        public void SetDsMindex(int index)
        {
            _indexDsm = index;
        }

        /// <summary>
        /// A reference to another namespace adds a new entry with count 1, and later references to
        /// that namespace raise the count. References back into this namespace are never counted.
        /// Needs SetDsMindex on the target namespaces beforehand, because RefIndex is copied when
        /// the entry is made.
        /// </summary>
        public void PopulateDsmArray()
        {
            foreach (SM_Type type in _typeList)
            {
                foreach (var item in type.GetAssociatedTypeWithRefCountList())
                {
                    bool isContains = false;
                    foreach (SM_RefCountNs association in _fanOutNsWithRefCountList)
                    {
                        // Entries are matched by the referenced type's namespace; an entry is
                        // added only when none matches, so at most one entry per namespace exists
                        // and only that one is raised.
                        if (association.RefferedNs.Equals(item.Type.GetNamespace()))
                        {
                            association.RefCount++;
                            isContains = true;
                        }
                    }
                    // Example: two references to N and one to this namespace give a single N entry
                    // with RefCount 2. The list is never cleared, so a second call adds the counts
                    // again.
                    if (!isContains && !(item.Type.GetNamespace().Equals(this)))
                    {
                        SM_RefCountNs sM_RefCountNs = new SM_RefCountNs();
                        sM_RefCountNs.RefferedNs = item.Type.GetNamespace();
                        sM_RefCountNs.RefIndex = sM_RefCountNs.RefferedNs.GetDsmIndex();
                        sM_RefCountNs.RefCount = 1;
                        _fanOutNsWithRefCountList.Add(sM_RefCountNs);
                    }
                }
            }
        }

        public int GetDsmIndex()
        {
            return _indexDsm;
        }

        public List<SM_RefCountNs> GetfanOutWithRefCountList()
        {
            return _fanOutNsWithRefCountList;
        }

        /// <summary>
        /// Instability = Ce / (Ca + Ce) over distinct outside types; for example Ca 3 and Ce 1 give
        /// 0.25. With no coupling in either direction it returns 0 instead of dividing by zero. The
        /// call also fills the cached Ca and Ce lists.
        /// </summary>
        public double GetInstabilityMetric()
        {
            double total = get_ca_incomingDepCount() + get_ce_outgoingDepCount();
            double Ce = get_ce_outgoingDepCount();
            if(total > 0)
            {
                return Ce / total;
            }
            return 0;
            
        }

        /// <summary>
        /// Counts distinct types of other namespaces found in the dependent lists of this
        /// namespace's types; namespaces are compared by name. The list is built once and reused.
        /// </summary>
        private int get_ca_incomingDepCount()
        {
            if (_caIncomingDepList == null)
            {
                _caIncomingDepList = new List<SM_Type>();
                foreach (SM_Type type in _typeList)
                {
                    foreach (SM_Type item in type.GetDependentTypeList())
                    {
                        if (!item.GetNamespace().GetName().Equals(Name))
                        {
                            if (!_caIncomingDepList.Contains(item)) _caIncomingDepList.Add(item);
                        }
                    }
                }
                return _caIncomingDepList.Count;
            }
            else
            {
                return _caIncomingDepList.Count;
            }
        }

        /// <summary>
        /// Same procedure as the incoming count, but over each type's associated types, that is,
        /// what this namespace uses.
        /// </summary>
        private int get_ce_outgoingDepCount()
        {
            if (_ceOutgoingDepList == null)
            {
                _ceOutgoingDepList = new List<SM_Type>();
                foreach (SM_Type type in _typeList)
                {
                    foreach (SM_Type item in type.GetAssociatedTypeList())
                    {
                        if (!item.GetNamespace().GetName().Equals(Name))
                        {
                            if (!_ceOutgoingDepList.Contains(item)) _ceOutgoingDepList.Add(item);
                        }
                    }
                }
                return _ceOutgoingDepList.Count;
            }
            else
            {
                return _ceOutgoingDepList.Count;
            }
        }


        /// <summary>
        /// Collects each outside namespace once, in first-seen order. It also records in
        /// _typeListReferringOtherNs the type that first introduced each namespace, so that list
        /// stays empty until this runs, and a type appears once for each namespace it introduced.
        /// </summary>
        public List<SM_Namespace> GetAssociatedNamespaces()
        {
            if (_associatedNamespaceList == null)
            {
                _associatedNamespaceList = new List<SM_Namespace>();
                foreach (SM_Type type in _typeList)
                {
                    foreach (SM_Type item in type.GetAssociatedTypeList())
                    {
                        if (!item.GetNamespace().GetName().Equals(Name))
                        {
                            if (!_associatedNamespaceList.Contains(item.GetNamespace()))
                            {
                                _associatedNamespaceList.Add(item.GetNamespace());
                                _typeListReferringOtherNs.Add(type);
                            }
                        }
                    }
                }
                return _associatedNamespaceList;
            }
            else
            {
                return _associatedNamespaceList;
            }

        }

        public List<SM_Type> GetTypeListReferringOtherNs()
        {
            return _typeListReferringOtherNs;
        }

        /// <summary>
        /// Sums SM_Type.GetLoc over this namespace's types; unlike SM_Project.GetFileLoc, it does
        /// not work per file.
        /// </summary>
        public int GetTotalLoc()
        {
            int total = 0;
            foreach (SM_Type type in _typeList)
            {
                total += type.GetLoc();
            }
            return total;
        }

        public float GetLcc()
        {
            // -2 marks not computed; a computed value is a ratio from 0 to 1, so any value at or
            // above -1 is served from the cache.
            if (_lcc >= -1)
            {
                return _lcc;
            }

            ComputeLcc();
            return _lcc;
        }

        private void ComputeLcc()
        {
            // Zero or one type gives 0 and leaves the components and their text unset.
            if (_typeList.Count <= 1)
            {
                _lcc = 0;
                return;
            }

            List<List<SM_Type>> listList = new List<List<SM_Type>>();

            // Greedy grouping: each type joins the first group holding a type that IsCommon
            // relates it to, or else starts a new group. MergeLists then joins groups linked
            // through any member, which gives connected components.
            foreach (SM_Type type in _typeList)
            {
                bool isCommon = false;
                foreach (List<SM_Type> items in listList)
                {
                    if (IsCommon(items, type))
                    {
                        if (!items.Contains(type))
                        {
                            items.Add(type);
                        }
                        isCommon = true;
                        break;
                    }
                }
                if (!isCommon)
                {
                    List<SM_Type> typeList = new List<SM_Type>();
                    typeList.Add(type);
                    listList.Add(typeList);
                }
            }

            _mergedListList = MergeLists(listList);
            SetDisconnectedComponentsList(_mergedListList);

            int cc = _mergedListList.Count;

            // A single component means the namespace is fully connected, so it counts as 0.
            // Otherwise LCC = components / types: 2 components over 5 types give 0.4, and 3 over 7
            // give 0.43 after rounding.
            if (cc == 1)
            {
                cc = 0;
            }

            int lt = _typeList.Count;
            if (lt > 0)
            {
                _lcc = (float)cc / lt;
            }
            else
            {
                _lcc = 0;
            }

            // decimal.Round uses banker's rounding by default, so exact midpoints go to the even
            // digit.
            _lcc = (float)decimal.Round((decimal)_lcc, 2);
        }

        /// <summary>
        /// Needs GetLcc to have run first; otherwise, or with one component, it returns an empty
        /// list. Components are taken largest first, and each time the LCC of the components taken
        /// so far plus this one is recomputed with the same formula. Once that reaches threshold,
        /// this component and every later one go into the result. Example with sizes 4, 2, 1 and
        /// threshold 0.3: the first gives 0, and adding the second gives 2/6 = 0.33, so the size-2
        /// and size-1 components are returned.
        /// </summary>
        public List<SM_Type> getResponsibleClasses_FC_LCC(float threshold)
        {
            if (_mergedListList == null)
            {
                return new List<SM_Type>();
            }
            if (_mergedListList.Count <= 1)
            {
                return new List<SM_Type>();
            }
            int cc = 0, lt = 0;

            bool thresholdPassed = false;
            List<SM_Type> typeList = new List<SM_Type>();

            List<List<SM_Type>> processedList = new List<List<SM_Type>>();

            for (int i = 1; i <= _mergedListList.Count; i++)
            {
                // Null once every component has been taken, which ends the loop early.
                List<SM_Type> biggestList = GetBiggestTypeSet(_mergedListList, processedList);
                if (biggestList == null)
                {
                    return typeList;
                }
                processedList.Add(biggestList);

                if (thresholdPassed)
                {
                    typeList.AddRange(biggestList);
                    continue;
                }

                int cc1 = cc + 1;
                if (cc1 == 1)
                {
                    cc1 = 0;
                }

                int lt1 = lt + biggestList.Count;
                float lcc = 0;

                if (lt1 > 0)
                {
                    lcc = (float)cc1 / lt1;
                }

                lcc = (float)decimal.Round((decimal)lcc, 2);

                if (lcc >= threshold)
                {
                    thresholdPassed = true;
                    typeList.AddRange(biggestList);
                    continue;
                }

                cc++;
                lt = lt + biggestList.Count;
            }
            return typeList;
        }

        /// <summary>
        /// The strict comparison keeps the earliest list on ties. processedList.Contains compares
        /// list references, so two lists with equal contents still count as different.
        /// </summary>
        private List<SM_Type> GetBiggestTypeSet(List<List<SM_Type>> mergedListList, List<List<SM_Type>> processedList)
        {
            int maxSize = 0;
            List<SM_Type> biggestList = null;

            foreach (List<SM_Type> typeList in mergedListList)
            {
                if (typeList.Count > maxSize && !processedList.Contains(typeList))
                {
                    maxSize = typeList.Count;
                    biggestList = typeList;
                }
            }
            return biggestList;
        }

        /// <summary>
        /// Builds text such as "[A, B], [C]." from type names; an empty input gives ".".
        /// </summary>
        private void SetDisconnectedComponentsList(List<List<SM_Type>> mergedListList)
        {
            string str = "";
            foreach (List<SM_Type> typeList in mergedListList)
            {
                if (str.Equals(""))
                {
                    str = "[";
                }
                else
                {
                    str = str + ", [";
                }
                bool isFirst = true;

                foreach (SM_Type type in typeList)
                {
                    if (isFirst)
                    {
                        str = str + type.GetName();
                        isFirst = false;
                    }
                    else
                    {
                        str = str + ", " + type.GetName();
                    }
                }
                str = str + "]";
            }
            str = str + ".";
            _disconnectedSubGraphComponents = str;
        }

        /// <summary>
        /// Each non-empty group absorbs the later or earlier groups related to it, scanning again
        /// until none is left, and those groups are emptied so they are not emitted twice. The
        /// groups passed in are changed by this.
        /// </summary>
        private List<List<SM_Type>> MergeLists(List<List<SM_Type>> listList)
        {
            List<List<SM_Type>> mergedListList = new List<List<SM_Type>>();
            if (listList.Count == 0)
            {
                return mergedListList;
            }

            // A single group is already its own component and is returned as is.
            if (listList.Count == 1)
            {
                return listList;
            }


            foreach (List<SM_Type> items in listList)
            {
                if (items.Count > 0)
                {
                    List<SM_Type> curList = new List<SM_Type>();
                    curList.AddRange(items);
                    bool isMerged;
                    do
                    {
                        isMerged = false;
                        // Each pass scans all groups, earlier ones included. Merged groups are
                        // cleared, and IsCommon on an empty group is false, so they never merge
                        // again. Repeating until a pass merges nothing makes the join transitive:
                        // if A relates to C only through B, then B joins first and C joins later.
                        foreach (List<SM_Type> items2 in listList)
                        {
                            // Equals on List compares references, so only the source group itself
                            // is skipped; its types are already in curList.
                            if (!items.Equals(items2))
                            {
                                if (IsMergeable(curList, items2))
                                {
                                    curList.AddRange(items2);
                                    items2.Clear();
                                    isMerged = true;
                                }
                            }
                        }
                    } while (isMerged);
                    mergedListList.Add(curList);
                }
            }

            return mergedListList;
        }

        /// <summary>
        /// True when any type gathered so far relates to some type in items by IsCommon.
        /// </summary>
        private bool IsMergeable(List<SM_Type> curList, List<SM_Type> items)
        {
            foreach (SM_Type type in curList)
            {
                if (IsCommon(items, type))
                {
                    return true;
                }
            }
            return false;
        }

        private void PrintLccInfo(List<List<SM_Type>> listList)
        {
            System.Console.Out.WriteLine("Analyzing namespace: " + Name);
            System.Console.Out.WriteLine("Total components: " + listList.Count);
            foreach (List<SM_Type> list in listList)
            {
                System.Console.Out.WriteLine(FlatString(list));
            }
        }

        private string FlatString(List<SM_Type> list)
        {
            string str = "";
            foreach (SM_Type type in list)
            {
                str += type.GetName() + " ";
            }
            return str;
        }

        /// <summary>
        /// Relation used for cohesion: the same object, either type in the other's dependent list,
        /// or either type in the other's supertype list. Any one of these links the two types.
        /// </summary>
        private bool IsCommon(List<SM_Type> types, SM_Type type)
        {
            foreach (SM_Type item in types)
            {
                if (item == type)
                {
                    return true;
                }
                if (item.GetDependentTypeList().Contains(type))
                {
                    return true;
                }
                if (type.GetDependentTypeList().Contains(item))
                {
                    return true;
                }
                if (item.GetSuperTypesList().Contains(type))
                {
                    return true;
                }
                if (type.GetSuperTypesList().Contains(item))
                {
                    return true;
                }
            }
            return false;
        }

        public string GetDisconnectedSubGraphComponents()
        {
            return _disconnectedSubGraphComponents;
        }
    }
}
