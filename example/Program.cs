// Starts the example: dotnet run --project example -- <mod folder> <map file>
using System;
using System.IO;

namespace CheeseHelperExample;

public static class Program {
    public static void Main(string[] args) {
        if (args.Length != 2) {
            Console.WriteLine("Usage: dotnet run --project example -- <mod folder> <map file>");
            return;
        }
        var runner = new MapRunner(Everest.LoadMod(args[0]));
        foreach (string line in File.ReadLines(args[1])) runner.Run(line);
        runner.PrintState();
    }
}
