// Stand-in for the scanning host program, which is not rebuilt here. It does the host's part and
// no more: it creates the plug-in as an ICOTPlugin2, connects it, runs one command and lets it go.
// Usage: CotHost settings | summary | filetype EXT | execute FILE... | import DIR | export DIR | link
using System;
using System.IO;
using System.Linq;
using COTPluginIF;
using Telveren.Cot.Qbo.Plugin;

namespace CotHost
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            ICOTPlugin2 plugin = new QboCotPlugin();
            plugin.Connect();
            plugin.SetLanguageID(1033);
            Console.WriteLine("Name: " + plugin.Name);
            Console.WriteLine("Title: " + plugin.Title);
            Console.WriteLine("Version: " + plugin.Version);
            Console.WriteLine("Icon: " + plugin.Icon);
            Guid id = Guid.Empty;
            plugin.CreateID(ref id);
            string command = args.Length > 0 ? args[0] : "";
            switch (command)
            {
                case "settings":
                    plugin.ShowSetting(id, IntPtr.Zero);
                    break;
                case "summary":
                    string summary = null;
                    plugin.SettingsSummary(id, ref summary);
                    Console.Write(summary);
                    break;
                case "filetype":
                    bool supported = false;
                    plugin.IsSupportedFileType(args.Length > 1 ? args[1] : null, ref supported);
                    Console.WriteLine("Supported: " + supported);
                    break;
                case "execute":
                    string listFile = Path.GetTempFileName();
                    File.WriteAllLines(listFile, args.Skip(1));
                    plugin.Execute(id, listFile, true, IntPtr.Zero);
                    File.Delete(listFile);
                    break;
                case "import":
                    plugin.Import(args[1]);
                    break;
                case "export":
                    plugin.Export(args[1]);
                    break;
                case "link":
                    string label = null;
                    plugin.LinkLabel(id, ref label);
                    Console.WriteLine("Link: " + label);
                    plugin.ClickedLinkButton(id);
                    break;
                default:
                    Console.Error.WriteLine("Usage: CotHost settings | summary | filetype EXT | execute FILE... | import DIR | export DIR | link");
                    return 2;
            }
            plugin.DeleteID(id);
            plugin.Disconnect();
            ((IDisposable)plugin).Dispose();
            return 0;
        }
    }
}
