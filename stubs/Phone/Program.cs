// Stand-in for the phone: reads the commands of DESIGN.md on standard input and prints the screen after each.
using System;

var phone = new Phone(args.Length > 0 && args[0].StartsWith("page=") ? args[0].Substring(5) : null);
Console.WriteLine(phone.Screen);
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
    if (line.Trim().Length > 0)
        Console.WriteLine(phone.Do(line.Trim()));
