using System;

static class Program
{
	/// <summary>dotnet run --project example -- DEVICE_DIR SERVER_DIR, then one command a line on standard input.</summary>
	static int Main(string[] args)
	{
		if( args.Length < 2 )
		{
			Console.Error.WriteLine("usage: example DEVICE_DIR SERVER_DIR < commands");
			return 2;
		}
		CDevice Device = new CDevice(args[0], args[1], Console.Out);
		string Line;
		while( (Line = Console.ReadLine()) != null )
		{
			Console.WriteLine("> " + Line);
			Device.Execute(Line);
		}
		return 0;
	}
}
