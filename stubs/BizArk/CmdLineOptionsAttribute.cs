// Stand-in for the BizArk.ConsoleApp library (BizArk 3, not served by any package registry).
// Only the members this tree calls: the names that positional (unprefixed) values fill, in order.
using System;

namespace BizArk.ConsoleApp
{
	[AttributeUsage(AttributeTargets.Class)]
	public class CmdLineOptionsAttribute : Attribute
	{
		public CmdLineOptionsAttribute() { }

		public CmdLineOptionsAttribute(string defaultArgName)
		{
			DefaultArgNames = new[] { defaultArgName };
		}

		public string[] DefaultArgNames { get; set; } = new string[0];

		public string ArgumentPrefix { get; set; } = "/";
	}
}
