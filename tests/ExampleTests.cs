/*
 * Runs Main on four fixed input lines, with standard input and output swapped for string readers
 * and then restored. It checks that Main exits with 0 and that each line printed exactly one line:
 * a state, the unknown key, the bad frame count, and a state with auto-levelling on.
 */
using System;
using System.IO;
using Xunit;

namespace VehiclePhysics.Specialized.Tests
{

public class ExampleTests
{
	[Fact]
	public void TheExampleRunsEachLineOfKeysAndSkipsALineItCannotRead()
	{
		TextReader input = Console.In;
		TextWriter output = Console.Out;
		var printed = new StringWriter();
		Console.SetIn(new StringReader("50 Comma\n5 Bogus\nmany\n1 KeypadDivide\n"));
		Console.SetOut(printed);
		int exitCode = BackhoeLoaderExample.Main(new string[0]);
		Console.SetIn(input);
		Console.SetOut(output);

		Assert.Equal(0, exitCode);
		string[] lines = printed.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
		Assert.Equal(4, lines.Length);
		Assert.StartsWith("swing -0.051 boom 0.500", lines[0]);
		Assert.Contains("auto-levelling off", lines[0]);
		Assert.Equal("Unknown key: Bogus", lines[1]);
		Assert.Equal("Not a frame count: many", lines[2]);
		Assert.Contains("auto-levelling on", lines[3]);
	}
}

} // namespace VehiclePhysics.Specialized.Tests
