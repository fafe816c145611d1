/*
 * Contract for group boost: an enabled state, plus lists of boost actions grouped in two ways,
 * under an integer priority or under a category string. Each grouping can be read whole as a
 * dictionary, read as a list of its keys, or handled one key at a time, where it can be set or
 * cleared. All calls return success as a bool.
 */
using System.Collections.Generic;
using MibeNo;

namespace ZaldeLio
{
    public interface IGroupBoostManager
    {
        bool GetGroupBoostEnabledState(out GroupBoostState groupBoostEnabledState);
        bool SetGroupBoostEnabledState(GroupBoostState groupBoostEnabledState);
        bool ClearBoostedGroups();

        /// <summary>
        /// The two overloads differ only in the out type. The caller's variable type chooses
        /// between the full dictionary and the bare list of keys.
        /// </summary>
        bool GetBoostedGroupPriorityList(out Dictionary<int, List<IGroupBoostActionInfo>> dictionaryPriorityToGroupBoostActionInfo);
        bool GetBoostedGroupPriorityList(out List<int> listPriorities);
        bool GetBoostedGroupPriorityActionList(int iPriority, out List<IGroupBoostActionInfo> listGroupBoostActionInfo);
        bool SetBoostedGroupPriorityActionList(int iPriority, List<IGroupBoostActionInfo> listGroupBoostActionInfo);
        bool ClearBoostedGroupPriorityActionList(int iPriority);

        bool GetBoostedGroupCategoryList(out List<string> listCategories);

        bool GetBoostedGroupCategoryList(out Dictionary<string, List<IGroupBoostActionInfo>> dictionaryCategoryToGroupBoostActionInfo);
        bool GetBoostedGroupCategoryActionList(string strCategory, out List<IGroupBoostActionInfo> listGroupBoostActionInfo);
        bool SetBoostedGroupCategoryActionList(string strCategory, List<IGroupBoostActionInfo> listGroupBoostActionInfo);
        bool ClearBoostedGroupCategoryActionList(string strCategory);

        /// <summary>
        /// CPU usage comes back as an int and memory usage as a long.
        /// </summary>
        bool GetBoostedGroupActiveStastics(out int iCPUUsage, out long lMemoryUsage);
    }
}
