/*
 * Loads the terminal's identity from a .terminalconfig file in the content root, creating the file
 * on first run with a random station id and the machine name. Each line is a key=value pair read
 * into a static dictionary, which GET /config returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;

namespace Ixrorio.HardwareLink.Services;

public static class TerminalConfiguration
{
    public static async Task Init(IHostEnvironment hostEnvironment)
    {
        var file = new FileInfo(Path.Combine(hostEnvironment.ContentRootPath, ".terminalconfig"));
        //Create configuration file if it does not exist.
        if (!file.Exists)
        {
            await using (var sw = file.CreateText())
            {
                await sw.WriteAsync(GenerateTerminalConfiguration());
            }
        }

        Configuration = new Dictionary<string, string>();

        using (var sr = file.OpenText())
        {
            string line;
            // A line without '=' makes lineData[1] throw, and a repeated key makes Add throw; any
            // text after a second '=' is dropped.
            while ((line = await sr.ReadLineAsync()) != null)
            {
                var lineData = line.Split('=');
                Configuration.Add(lineData[0], lineData[1]);
            }
        }
    }

    public static Dictionary<string, string> Configuration { get; private set; }

    private static string GenerateTerminalConfiguration()
    {
        var content = new StringBuilder();
        content.AppendLine($"IXRORIO-TERMINAL-STATION-ID={Guid.NewGuid()}");
        content.AppendLine($"IXRORIO-TERMINAL-STATION-NAME={Environment.MachineName}");
        return content.ToString();
    }
}
