using System;

public static class Program
{
	public static int Main(string[] args)
	{
		Console.WriteLine("The start is not joined yet.");
		return 0;
	}
}
