using System;

namespace Lornevia.CommonAndInterfaces.Interop.HelpManagement
{
    /// <summary>
    /// Shows a topic of the host's help.
    /// </summary>
    public interface IHelpMgr
    {
        void ShowHelp(object pOwner, string bstrTopic);
    }
}
