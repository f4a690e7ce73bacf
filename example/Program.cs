/*
 * Does the host's part for the mod: placeholder until the mod builds.
 */
System.Console.WriteLine("Mutant example");
