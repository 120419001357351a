// Stand-in for the BizArk.ConsoleApp library (BizArk 3, not served by any package registry).
// Only the members this tree calls: marks a property as a command line argument, with optional aliases.
using System;

namespace BizArk.ConsoleApp
{
	[AttributeUsage(AttributeTargets.Property)]
	public class CmdLineArgAttribute : Attribute
	{
		public CmdLineArgAttribute() { }

		public CmdLineArgAttribute(string alias)
		{
			Aliases = new[] { alias };
		}

		public string[] Aliases { get; set; } = new string[0];

		public bool ShowInHelp { get; set; } = true;

		public bool ShowDefaultValue { get; set; } = true;

		public bool ShowInUsage { get; set; } = true;
	}
}
