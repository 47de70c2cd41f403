using System;

/// <summary>
/// The example: builds the hero's screen, then runs one command a line from standard input (see README.md).
/// </summary>
public static class Program {
	public static void Main(string[] args) {
		host.start();
		string line;
		while((line = Console.ReadLine()) != null) {
			try {
				host.run(line);
			} catch(Exception e) when(e is ArgumentException || e is FormatException || e is IndexOutOfRangeException) {
				Console.WriteLine(line + ": " + e.Message);
			}
		}
	}
}
