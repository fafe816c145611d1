/*
 * Contract for activity rules: a global on/off switch plus a set of rules. Each rule pairs a
 * priority-connection-count trigger with a list of service actions. Every method reports success
 * through its bool return, and data comes back through out parameters.
 */
using System;
using System.Collections.Generic;

namespace ZaldeLio
{
    public interface IActivityManager
    {
        bool GetActivityRulesEnabled(out bool bActivityRulesEnabled);
        bool SetActivityRulesEnabled(bool bActivityRulesEnabled);

        bool ClearPriorityConnectionCountTriggeredRules();
        /// <summary>
        /// Each tuple holds one trigger and the action list stored with it.
        /// </summary>
        bool GetPriorityConnectionCountTriggeredRules(out List<Tuple<IPriorityConnectionCountTriggeredInfo, List<IServiceActionInfo>>> listTuplePriorityConnectionCountTriggeredInfoToServiceActionInfoList);
        bool SetPriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo, List<IServiceActionInfo> listServiceActionInfo);
        bool RemovePriorityConnectionCountTriggeredRule(IPriorityConnectionCountTriggeredInfo priorityConnectionCountTriggeredInfo);
    }
}
