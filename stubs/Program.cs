// Stands in for the host application: loads the parameters, hands its services to the
// navigation dialog and shows it. Lines typed on standard input as name=value are set on the
// parameter server while the dialog is open, as the host's other clients would.
using System;
using System.IO;
using System.Threading;
using Lornevia.ShipAndEnvironmentData.Navigation;

namespace HostStandIn
{
    public static class Program
    {
        /// <summary>
        /// Arguments: the parameter file, and optionally the name of the active data source.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Host.exe PARAMETER-FILE [DATA-SOURCE]");
                return 2;
            }
            ParameterServer server = new ParameterServer(File.ReadAllLines(args[0]));
            Thread input = new Thread(delegate()
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    int equals = line.IndexOf('=');
                    if (equals > 0)
                    {
                        server.SetValue(line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim());
                    }
                }
            });
            input.IsBackground = true;
            input.Start();

            NavigationForm form = new NavigationForm();
            if (args.Length > 1)
            {
                form.NotifyActiveSourceChanged(args[1]);
            }
            form.Initialize(new ComponentIntegrator(server, new HelpMgr()));
            form.LoadState(new StateStorage(server, "State/NavigationForm/"), false, null);
            form.Activate(0);
            return 0;
        }
    }
}
