// Stands in for the phone's home screen: the app's icon is tapped once, and what the phone then shows is printed.
using System;

namespace AndroidHost
{
    static class Program
    {
        static int Main()
        {
            var settled = Launcher.Start(TimeSpan.FromSeconds(60));
            Console.WriteLine(Launcher.Screen());
            if (!settled)
                Console.WriteLine("(the app had not settled after 60 s)");
            return 0;
        }
    }
}
