/*
 * Computes a lack-of-cohesion score for a class's methods by grouping them into components. Two
 * methods are linked when they are the same object, access a common field, or one calls the other.
 * A greedy pass places each method in the first linked group, and a merge pass joins linked
 * groups. The score is the component count divided by the method count, rounded to two places; the
 * exceptional case returns -1 without grouping.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SourceModel
{
    internal class LCOM
    {
        /// <summary>
        /// Example: 4 methods forming 2 components give 2 / 4 = 0.5. An empty list yields no groups
        /// and, with Ncon 0, a score of 0 instead of a division by zero.
        /// </summary>
        public float Compute(List<SM_Method> methodList, bool isExceptionalCase)
        {
            if (isExceptionalCase)
            {
                return -1f;
            }
            //   * * * Step 1: Identify the number of method-components in a class based on similarity among methods
            List<List<SM_Method>> listList = GetSimilarMethodsList(methodList);

            //   * * * Step 2: Merge the lists further
            var Lcon = MergeLists(listList).Count;
            // A fully connected class counts as zero components, so it scores 0 rather than 1 /
            // Ncon.
            if (Lcon == 1)
            {
                Lcon = 0;
            }

            //    * * * Step 3: Compute LCOM
            int Ncon = methodList.Count;
            float response;
            if (Ncon > 0)
            {
                response = (float)Lcon / Ncon;
            }
            else
            {
                response = 0;
            }

            // Rounding goes through decimal to keep exactly two places, e.g. 1 / 3 becomes 0.33.
            response = (float)decimal.Round((decimal)response, 2);
            return response;
        }

        /// <summary>
        /// Each method joins the first existing group holding a linked member, otherwise it starts
        /// a new group. A method linked to two groups joins only the first, leaving the merge pass
        /// to join them.
        /// </summary>
        private List<List<SM_Method>> GetSimilarMethodsList(List<SM_Method> methodList)
        {
            List<List<SM_Method>> finalList = new List<List<SM_Method>>();
            foreach (SM_Method aMethod in methodList)
            {
                bool FoundCategory = false;
                foreach (List<SM_Method> curList in finalList)
                {
                    if (IsCommon(curList, aMethod))
                    {
                        // A repeated method matches its own group by identity, so this check keeps
                        // it from being stored twice.
                        if (!curList.Contains(aMethod))
                        {
                            curList.Add(aMethod);
                        }
                        FoundCategory = true;
                        break;
                    }
                }
                if (!FoundCategory)
                {
                    List<SM_Method> newList = new List<SM_Method>
                    {
                        aMethod
                    };
                    finalList.Add(newList);
                }
            }
            return finalList;
        }

        /// <summary>
        /// Single pass in list order: each non-empty group is copied and absorbs every other group
        /// linked to the growing copy. Absorbed groups are cleared in the caller's lists, so they
        /// are skipped as outer groups and match nothing as merge candidates.
        /// </summary>
        private List<List<SM_Method>> MergeLists(List<List<SM_Method>> listList)
        {
            List<List<SM_Method>> FinalListList = new List<List<SM_Method>>();
            if (listList.Count == 0)
            {
                return FinalListList;
            }
            // With one group the input list itself is returned, not a copy.
            if (listList.Count == 1)
            {
                return listList;
            }
            foreach (List<SM_Method> curList in listList)
            {
                if (curList.Count > 0)
                {
                    List<SM_Method> newList = new List<SM_Method>();
                    newList.AddRange(curList);
                    foreach (List<SM_Method> mergingList in listList)
                    {
                        if (curList != mergingList)
                        {
                            if (IsMergeable(newList, mergingList))
                            {
                                newList.AddRange(mergingList);
                                mergingList.Clear();
                            }
                        }
                    }
                    FinalListList.Add(newList);
                }
            }
            return FinalListList;
        }

        /// <summary>
        /// True if any method of curList is linked to any method of items; an empty items list
        /// gives false.
        /// </summary>
        private bool IsMergeable(List<SM_Method> curList, List<SM_Method> items)
        {
            foreach (SM_Method aMethod in curList)
            {
                if (IsCommon(items, aMethod))
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsCommon(List<SM_Method> methods, SM_Method method)
        {
            foreach (SM_Method aMethod in methods)
            {
                if (aMethod == method)
                {
                    return true;
                }
                if (IsCommonFields(aMethod, method))
                {
                    return true;
                }
                if (IsCallerCallee(aMethod, method))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks calls in both directions so the link is symmetric.
        /// </summary>
        private bool IsCallerCallee(SM_Method aMethod, SM_Method method)
        {
            if (aMethod.GetCalledMethodList().Contains(method))
            {
                return true;
            }
            if (method.GetCalledMethodList().Contains(aMethod))
            {
                return true;
            }
            return false;
        }

        private bool IsCommonFields(SM_Method aMethod, SM_Method method)
        {
            List<SM_Field> accessedFieldsByAMethod = aMethod.GetAccessedFields();
            List<SM_Field> accessedFields = method.GetAccessedFields();
            foreach (SM_Field field in accessedFields)
            {
                if (accessedFieldsByAMethod.Contains(field))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
