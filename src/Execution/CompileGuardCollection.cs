/*
 * Defines compile guards as identifier and value pairs, together with a set that holds them.
 * Equality and hashing use only the identifier, so the set keeps at most one guard for each
 * identifier whatever its value.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Execution
{
	public sealed class CompileGuard : IEquatable<CompileGuard>
	{
		public string Identifier { get; }

		public object Value { get; }

		public CompileGuard(string identifier)
			: this(identifier, true)
		{ }

		public CompileGuard(string identifier, object value)
		{
			// Null or empty gives ArgumentNullException, while a whitespace-only identifier gives
			// ArgumentException.
			if (string.IsNullOrEmpty(identifier))
				throw new ArgumentNullException(nameof(identifier));
			if (string.IsNullOrWhiteSpace(identifier))
				throw new ArgumentException($"{nameof(identifier)} can not be empty or whitespace");
			if (value == null)
				throw new ArgumentNullException(nameof(value));
			Identifier = identifier;
			Value = value;
		}

		public bool Equals(CompileGuard other)
		{
			if (other == null)
				return false;
			// Uses ordinal, case-sensitive string comparison and ignores Value, so guards with one
			// identifier and different values count as equal.
			return Identifier.Equals(other.Identifier);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as CompileGuard);
		}

		public override int GetHashCode()
		{
			return Identifier.GetHashCode();
		}
	}

	public class CompileGuardCollection : IEnumerable<CompileGuard>
	{
		private readonly HashSet<CompileGuard> _guards;

		public CompileGuardCollection()
		{
			_guards = new HashSet<CompileGuard>();
		}

		public CompileGuardCollection(IEnumerable<CompileGuard> guards)
		{
			_guards = new HashSet<CompileGuard>(guards);
		}

		public bool Contains(string identifier)
		{
			// Scans the guards one by one, while the overload taking a guard uses a hash lookup.
			return System.Linq.Enumerable.Any(_guards, c => c.Identifier == identifier);
		}

		public bool Contains(CompileGuard guard)
		{
			return _guards.Contains(guard);
		}

		public bool Add(string identifier)
		{
			// Returns false when a guard with this identifier is already present, even if its
			// value differs, and the stored guard keeps its value.
			return _guards.Add(new CompileGuard(identifier));
		}

		public bool Add(CompileGuard guard)
		{
			return _guards.Add(guard);
		}

		public bool Remove(string identifier)
		{
			// Removes whichever guard has this identifier, whatever its value, because equality
			// ignores Value.
			return _guards.Remove(new CompileGuard(identifier));
		}
		public bool Remove(CompileGuard guard)
		{
			return _guards.Remove(guard);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public IEnumerator<CompileGuard> GetEnumerator()
		{
			return _guards.GetEnumerator();
		}
	}
}
