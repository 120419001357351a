// Stand-in for the BizArk.ConsoleApp library (BizArk 3, not served by any package registry).
// Only the members this tree calls. Parses split command line arguments into a new instance of a type:
// "/Name value", bare "/Flag" for bools, positional values filling CmdLineOptions.DefaultArgNames in order,
// names found by exact name, exact alias, then unique prefix (all ignoring case), enums by name, nullable
// values by their underlying type, then DataAnnotations checks. Problems are reported in the results' Errors.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace BizArk.ConsoleApp
{
	public class CmdLineParseResults
	{
		public object Args { get; internal set; }

		public string[] Errors { get; internal set; }
	}

	public class CmdLineParser
	{
		private readonly Type argsType;
		private readonly CmdLineOptionsAttribute options;

		public CmdLineParser(Type argsType)
		{
			this.argsType = argsType;
			options = argsType.GetCustomAttribute<CmdLineOptionsAttribute>() ?? new CmdLineOptionsAttribute();
		}

		public CmdLineParseResults Parse(IEnumerable<string> args)
		{
			var obj = Activator.CreateInstance(argsType);
			var errors = new List<string>();
			var props = argsType.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.SetMethod != null && p.SetMethod.IsPublic).ToArray();
			var tokens = (args ?? new string[0]).ToArray();
			int positional = 0;

			for (int i = 0; i < tokens.Length; i++)
			{
				var token = tokens[i];
				PropertyInfo prop;
				if (token.StartsWith(options.ArgumentPrefix) && token.Length > options.ArgumentPrefix.Length)
				{
					var name = token.Substring(options.ArgumentPrefix.Length);
					prop = FindProperty(props, name, errors);
					if (prop == null)
						continue;
					var type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
					if (type == typeof(bool))
					{
						bool flag = true;
						if (i + 1 < tokens.Length && bool.TryParse(tokens[i + 1], out flag))
							i++;
						else
							flag = true;
						prop.SetValue(obj, flag);
						continue;
					}
					if (i + 1 >= tokens.Length)
					{
						errors.Add($"Missing value for {prop.Name}.");
						continue;
					}
					token = tokens[++i];
				}
				else
				{
					if (positional >= options.DefaultArgNames.Length)
					{
						errors.Add($"Unexpected value '{token}'.");
						continue;
					}
					prop = props.FirstOrDefault(p => string.Equals(p.Name, options.DefaultArgNames[positional], StringComparison.OrdinalIgnoreCase));
					positional++;
					if (prop == null)
					{
						errors.Add($"Unknown default argument for value '{token}'.");
						continue;
					}
				}
				SetValue(obj, prop, token, errors);
			}

			var results = new List<ValidationResult>();
			if (!Validator.TryValidateObject(obj, new ValidationContext(obj), results, true))
				errors.AddRange(results.Select(r => r.ErrorMessage));

			return new CmdLineParseResults { Args = obj, Errors = errors.ToArray() };
		}

		private static PropertyInfo FindProperty(PropertyInfo[] props, string name, List<string> errors)
		{
			var prop = props.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
				?? props.FirstOrDefault(p => Aliases(p).Any(a => string.Equals(a, name, StringComparison.OrdinalIgnoreCase)));
			if (prop != null)
				return prop;
			var matches = props.Where(p => p.Name.StartsWith(name, StringComparison.OrdinalIgnoreCase)).ToArray();
			if (matches.Length == 1)
				return matches[0];
			errors.Add(matches.Length == 0 ? $"Unknown argument '{name}'." : $"Ambiguous argument '{name}'.");
			return null;
		}

		private static IEnumerable<string> Aliases(PropertyInfo p)
		{
			return p.GetCustomAttribute<CmdLineArgAttribute>()?.Aliases ?? new string[0];
		}

		private static void SetValue(object obj, PropertyInfo prop, string value, List<string> errors)
		{
			var type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
			try
			{
				object converted;
				if (type.IsEnum)
					converted = Enum.Parse(type, value, true);
				else
					converted = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
				prop.SetValue(obj, converted);
			}
			catch (Exception)
			{
				errors.Add($"'{value}' is not a valid value for {prop.Name}.");
			}
		}
	}
}
