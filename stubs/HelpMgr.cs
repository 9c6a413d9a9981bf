// Stands in for the host application's help manager: prints the topic it is asked to show.
using System;
using Lornevia.CommonAndInterfaces.Interop.HelpManagement;

namespace HostStandIn
{
    public class HelpMgr : IHelpMgr
    {
        public void ShowHelp(object pOwner, string bstrTopic)
        {
            Console.WriteLine("Help: " + bstrTopic);
        }
    }
}
