/*
 * Reads comment directives, written after // or #, from the first lines of source text to find a
 * platform, an async mode, a virtual environment, search paths and context flags, and packs them
 * into an ExecSpecifierResult. GetExecSpecs wraps plain text as source code of any language and
 * hands it to a new specifier. In Parse each line is taken by the first directive, checked in a
 * fixed order, that it matches.
 */
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Text;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Rhino.Runtime.Code.Execution
{

	public static class ExecSpecifierExtensions
	{
		public static ExecSpecifierResult GetExecSpecs(this TextContainer text) =>
			new ExecSpecifierByText().Specify(new SourceCode(Languages.LanguageSpec.Any, text));
	}

	public sealed class ExecSpecifierByText : CodeSpecifierByText<ExecSpecifierResult>, ICodeExecSpecifier
	{
		private static readonly Regex s_platformSpecFinder = new Regex(@"^(\/\/|#)\s+platform:\s+(?<spec>(.+))?$", RegexOptions.IgnoreCase);
		/// <summary>
		/// Unlike the platform, async and flag patterns, venv and env are case-sensitive, need
		/// exactly one space after the colon, and are matched against the untrimmed line.
		/// </summary>
		private static readonly Regex s_venvParser = new Regex(@"^(\/\/|#)\s*venv: (?<name>.+)");
		private static readonly Regex s_pathParser = new Regex(@"^(\/\/|#)\s*env: (?<path>.+)");
		private static readonly Regex s_asyncFinder = new Regex(@"^(\/\/|#)\s+async:\s*(?<result>(true|false))$", RegexOptions.IgnoreCase);
		private static readonly Regex s_flagFinder = new Regex(@"^(\/\/|#)\s+flag:\s*(?<flag>.+)$", RegexOptions.IgnoreCase);

		public ExecSpecifierByText() : base(ExecSpecifierResult.NotSpecified) { }

		public ExecSpecifierByText(int maxLines) : base(ExecSpecifierResult.NotSpecified, maxLines) { }

		protected override ExecSpecifierResult Parse(ICode code)
		{
			string text = code.Text;
			if (string.IsNullOrWhiteSpace(text))
				return ExecSpecifierResult.NotSpecified;

			bool hasPlatformSpec = false;
			PlatformSpec platformSpec = null;
			bool hasAsync = false;
			bool? autoAsync = null;
			bool hasEnv = false;
			string venvDirectory = null;
			bool hasPath = false;
			var paths = new HashSet<string>();
			bool hasContextOptions = false;
			ContextOptions contextOptions = null;

			int lineNumber = TextPosition.Start.LineNumber;
			foreach (string line in text.ToLinesLazy())
			{
				// Scanning stops once the line counter reaches the limit set at construction.
				if (lineNumber >= m_maxlines)
					break;

				lineNumber++;

				string ltrimmedLine = line.TrimEnd();

				if (!hasPlatformSpec)
				{
					var match = s_platformSpecFinder.Match(ltrimmedLine);
					if (match?.Success == true)
					{
						// A spec that fails to parse leaves the flag false, so a later platform
						// line can still be tried; the line is consumed either way.
						hasPlatformSpec = PlatformSpec.TryParse(match.Groups["spec"].Value ?? string.Empty, out platformSpec);
						continue;
					}
				}


				if (!hasAsync)
				{
					var match = s_asyncFinder.Match(ltrimmedLine);
					if (match?.Success == true)
					{
						hasAsync = true;
						string result = match.Groups["result"].Value ?? string.Empty;
						// The pattern admits only true or false, in any case, so '# async: TRUE'
						// yields true.
						autoAsync = result.Equals("true", StringComparison.OrdinalIgnoreCase);
						continue;
					}
				}

				if (!hasEnv)
				{
					var match = s_venvParser.Match(line);
					if (match?.Success == true)
					{
						string name = match.Groups["name"].Value;
						if (string.IsNullOrWhiteSpace(name))
							continue;

						hasEnv = true;
						venvDirectory = name;
						continue;
					}
				}

				{
					// Env lines keep matching after the first hit, so '# env: a' then '# env: b'
					// collect both paths; the set drops repeats.
					var match = s_pathParser.Match(line);
					if (match?.Success == true)
					{
						string path = match.Groups["path"].Value;
						if (string.IsNullOrWhiteSpace(path))
							continue;

						hasPath = true;
						paths.Add(path);
						continue;
					}
				}

				{
					var match = s_flagFinder.Match(ltrimmedLine);
					if (match?.Success == true)
					{
						string flag = match.Groups["flag"].Value;
						if (string.IsNullOrWhiteSpace(flag))
							continue;

						if (!hasContextOptions)
						{
							hasContextOptions = true;
							contextOptions = new ContextOptions();
						}

						// The flag is passed to UnSet with its ! still attached; flags are applied
						// in line order.
						if (flag.StartsWith("!"))
						{
							contextOptions.UnSet(flag);
						}
						else
						{
							contextOptions.Set(flag);
						}
					}
				}
			}

			return new ExecSpecifierResult(
					code: code,
					hasPlatform: hasPlatformSpec, platformSpec: platformSpec,
					hasEnvironId: hasEnv, environId: venvDirectory,
					hasSearchPaths: hasPath, searchPaths: paths,
					hasAsync: hasAsync, isAsync: autoAsync,
					hasContextOptions: hasContextOptions, contextOptions: contextOptions?.ToReadOnlyContextOptions()
			);
		}
	}
}
