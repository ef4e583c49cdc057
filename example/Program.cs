// Starts the scene and reads commands on standard input, one a line, as the app's buttons and
// input fields would send them; prints what the screen shows after each.
// Argument: the plan's address up to the day, by default the stand-in plan server in plan/.
using System;
using System.IO;

static class Program
{
    static void Main(string[] args)
    {
        string vertretungsplanUrl = args.Length > 0 ? args[0] : new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plan", "p")).AbsoluteUri;
        Scene scene = new Scene(vertretungsplanUrl);
        Console.Write(scene.Show());

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0)
                continue;
            Console.WriteLine("> " + line);
            Console.Write(scene.Run(line));
        }
    }
}
