// Stand-in terminal: the exe that stubs/StandInServer puts into its alpha/beta zips. A real terminal carries a file
// version, which the launcher reads after an install; this one carries the version the stand-in announces. Run, it
// prints its arguments and exits.
System.Console.WriteLine(string.Join(" ", args));
