using System.Collections.Generic;

namespace ZaldeLio
{
    /// <summary>
    /// Per-application (process) and per-domain rules, told apart by IProcessDomainInfo.Type.
    /// </summary>
    public interface IRulesManager
    {
        bool GetProcessDomainlist(bool bActive, out List<IProcessDomainInfo> listProcessDomainInfo);
        /// <summary>
        /// Creates or replaces the rule for the entry's name.
        /// </summary>
        bool UpdateRule(IProcessDomainInfo processDomainInfo);
        bool RemoveRule(IProcessDomainInfo processDomainInfo);
        bool ClearProcessDomainRules();
    }
}
