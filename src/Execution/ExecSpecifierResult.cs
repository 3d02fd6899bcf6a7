/*
 * Holds the execution settings found in source text, each kept as a presence flag plus a value, so
 * callers can tell an absent setting from an explicit one. The public constructor passes the base
 * class true when any of the five flags is set, and NotSpecified passes false with every flag
 * unset. Each setting is read through a Try method, which yields null when absent, or an OrDefault
 * method, which substitutes the caller's fallback.
 */
using Rhino.Runtime.Code.Platform;
using Rhino.Runtime.Code.Text;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Execution
{
	public interface ICodeExecSpecifier : ICodeSpecifier<ExecSpecifierResult>, ICodeSpecifier { }

	public sealed class ExecSpecifierResult : CodeSpecifierResult
	{
		public static ExecSpecifierResult NotSpecified { get; } = new ExecSpecifierResult();

		private readonly bool _hasPlatform;
		private readonly PlatformSpec _platformSpec;
		private readonly bool _hasEnvironId;

		private readonly bool _hasSearchPaths;
		private readonly string[] _searchPaths;

		private readonly bool _hasAsync;
		private readonly bool? _isAsync;

		private readonly bool _hasContextOptions;
		private readonly ReadOnlyContextOptions _contextOptions;

		private readonly string _environId = string.Empty;

		private ExecSpecifierResult() : base(false) { }

		public ExecSpecifierResult(
				ICode code,
				bool hasPlatform, PlatformSpec platformSpec,
				bool hasEnvironId, string environId,
				bool hasSearchPaths, IEnumerable<string> searchPaths,
				bool hasAsync, bool? isAsync,
				bool hasContextOptions, ReadOnlyContextOptions contextOptions) : base(hasPlatform || hasEnvironId || hasSearchPaths || hasAsync || hasContextOptions, code)
		{
			_hasPlatform = hasPlatform;
			_platformSpec = platformSpec;

			_hasEnvironId = hasEnvironId;
			_environId = environId;

			_hasSearchPaths = hasSearchPaths;
			// Copies the paths into an array the result owns, so later changes to the caller's
			// collection do not show through; null becomes an empty array.
			_searchPaths = searchPaths?.ToArray() ?? Array.Empty<string>();

			_hasAsync = hasAsync;
			_isAsync = isAsync;

			_hasContextOptions = hasContextOptions;
			_contextOptions = contextOptions;
		}

		public bool TryGetPlatformSpec(out PlatformSpec platformSpec)
		{
			platformSpec = _hasPlatform ? _platformSpec : null;
			return _hasPlatform;
		}

		public PlatformSpec GetPlatformSpecOrDefault(PlatformSpec defaultValue)
		{
			if (!_hasPlatform)
				return defaultValue;

			// When the flag is set this returns the stored value even if it is null; the default
			// is used only when the setting is absent.
			return _platformSpec;
		}

		public bool TryGetEnvironId(out string environId)
		{
			environId = _hasEnvironId ? _environId : null;
			return _hasEnvironId;
		}

		public string GetEnvironIdOrDefault(string defaultValue)
		{
			if (!_hasEnvironId)
				return defaultValue;

			return _environId;
		}

		public bool TryGetSearchPaths(out string[] searchPaths)
		{
			searchPaths = _hasSearchPaths ? _searchPaths : null;
			return _hasSearchPaths;
		}

		public string[] GetSearchPathsOrDefault(string[] defaultValue)
		{
			if (!_hasSearchPaths)
				return defaultValue;

			return _searchPaths;
		}

		public bool TryGetAsync(out bool? isAsync)
		{
			isAsync = _hasAsync ? _isAsync : null;
			return _hasAsync;
		}

		/// <summary>
		/// Returns false when no async directive was found, unless the caller passes another
		/// default.
		/// </summary>
		public bool GetAsyncOrDefault(bool defaultValue = false)
		{
			if (!_hasAsync)
				return defaultValue;

			return _isAsync.Value;
		}

		public bool TryGetContextOptions(out ReadOnlyContextOptions contextOptions)
		{
			contextOptions = _hasContextOptions ? _contextOptions : null;
			return _hasContextOptions;
		}

		public ReadOnlyContextOptions GetContextOptionsOrDefault(ReadOnlyContextOptions defaultValue)
		{
			if (!_hasContextOptions)
				return defaultValue;

			return _contextOptions;
		}
	}
}
