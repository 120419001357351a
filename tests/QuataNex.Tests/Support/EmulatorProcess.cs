using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuataNex.Tests.Support
{
	/// <summary>The controller's side of the veth pair that tests/run makes.</summary>
	public static class Peer
	{
		public const string Interface = "peer0";
		public static readonly IPAddress Address = IPAddress.Parse("2.255.255.254");
	}

	/// <summary>The built program, started as a user starts it: commands on its input, state lines on its output.</summary>
	public sealed class EmulatorProcess : IDisposable
	{
		private readonly Process process;
		/// <summary>
		/// Standard output lines queue here. CompleteAdding at end of stream lets WaitForState stop
		/// waiting early and time out.
		/// </summary>
		private readonly BlockingCollection<string> lines = new BlockingCollection<string>();
		/// <summary>
		/// The stderr handler runs on another thread, so every use of the log is locked.
		/// </summary>
		private readonly StringBuilder log = new StringBuilder();

		private EmulatorProcess(string card)
		{
			var start = new ProcessStartInfo("dotnet")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
				WorkingDirectory = AppContext.BaseDirectory,
			};
			start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "QuataNex.dll"));
			start.ArgumentList.Add(card);
			process = Process.Start(start);
			// Handlers are attached before the Begin…ReadLine calls, because no lines are raised
			// until reading starts.
			process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); else lines.CompleteAdding(); };
			process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (log) log.AppendLine(e.Data); };
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
		}

		public static EmulatorProcess Start(string card = "VArt-Net") => new EmulatorProcess(card);

		public string Log { get { lock (log) return log.ToString(); } }

		public bool HasExited => process.HasExited;

		public void Send(string line)
		{
			process.StandardInput.WriteLine(line);
			process.StandardInput.Flush();
		}

		/// <summary>Returns the first state line from now on that matches.</summary>
		public JObject WaitForState(Func<JObject, bool> predicate, int timeoutMs = 15000)
		{
			// There is one deadline for the whole wait, so lines that don't match never extend it.
			var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
			while (true)
			{
				var left = until - DateTime.UtcNow;
				if (left <= TimeSpan.Zero || !lines.TryTake(out var line, left))
					throw new TimeoutException("No matching state line. Log:\n" + Log);
				// Only lines that start with "{" are state; any other output is skipped.
				if (!line.StartsWith("{"))
					continue;
				var state = JObject.Parse(line);
				if (predicate(state))
					return state;
			}
		}

		public void Dispose()
		{
			try
			{
				// Closing input lets the program end by itself. After 5 s the process and its
				// children are killed.
				process.StandardInput.Close();
				if (!process.WaitForExit(5000))
					process.Kill(true);
			}
			catch (InvalidOperationException)
			{
			}
			// This still runs when closing, waiting or killing throws InvalidOperationException.
			process.Dispose();
		}
	}
}
