using System;
using System.Collections.Generic;

namespace SelvoRo.UI.Desktop
{
	/// <summary>
	/// The command line's "--name value" pairs, keyed by the name with its dashes.
	/// </summary>
	public static class Arguments
	{
		private static Dictionary<string, string> data;

		public static IReadOnlyDictionary<string, string> Data => data ??= Parse(Environment.GetCommandLineArgs());

		/// <summary>The host hands on the command line it was started with.</summary>
		public static void Init(string[] args) => data = Parse(args);

		private static Dictionary<string, string> Parse(string[] args)
		{
			var result = new Dictionary<string, string>();
			for (var i = 0; i < args.Length - 1; i++)
			{
				if (args[i].StartsWith("--") && !args[i + 1].StartsWith("--"))
					result[args[i]] = args[i + 1];
			}

			return result;
		}
	}
}
