// The phone stand-in's start: set the phone up, start the app (new App(), SendStart), then show the
// screen and run commands from standard input until "quit" or the end of input.
using System;
using Dortevel.Host;

using var phone = Phone.Start(Environment.GetEnvironmentVariable("DORTEVEL_DATA_DIR"), Environment.GetEnvironmentVariable("DORTEVEL_SERVER_URL"));
Console.Write(phone.Screen);
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    Console.WriteLine("> " + line);
    Console.Write(phone.Do(line));
}
