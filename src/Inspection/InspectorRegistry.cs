/*
 * Keeps inspectors keyed by their identity and runs them as hooks around packages and code runs.
 * Registering rejects a duplicate id, and the filter methods return a new registry built over a
 * new dictionary. Package inspection feeds each inspector the spec left by the one before it. The
 * before hooks stop at the first rejection, while the after and exception hooks call every
 * inspector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime.Code.Environments;
using Rhino.Runtime.Code.Execution;
using Rhino.Runtime.Code.Registry;

namespace Rhino.Runtime.Code.Inspection
{
	internal sealed class InspectorRegistry : SimpleRegistry<IInspector, InspectorIdentity, InspectorSpec, InspectorRegistry>, IInspectorRegistry
	{
		public InspectorRegistry() : base()
		{ }

		private InspectorRegistry(IDictionary<InspectorIdentity, IInspector> registry)
			: base(registry)
		{ }

		public override void Register(IInspector inspector)
		{
			// Throws before the dictionary is touched, so an existing inspector is never replaced.
			if (m_registry.ContainsKey(inspector.Id))
				throw new AlreadyRegisteredException($"Inspector with id {inspector.Id} is already registered");

			m_registry[inspector.Id] = inspector;
			RhinoCode.Logger.Info($"Inspector Registered: {inspector.Id}");

			// Runs only after the inspector is stored and logged.
			OnRegistered(inspector);
		}

		public override InspectorRegistry WherePasses(InspectorSpec inspectorSpec)
		{
			if (inspectorSpec == null)
				throw new ArgumentNullException(nameof(inspectorSpec));

			// Any number of inspectors may match, and an empty result still gives a usable
			// registry.
			return new InspectorRegistry(
				m_registry
					.Values
					.Where(q => inspectorSpec.Matches(q.Id))
					.ToDictionary(s => s.Id)
			);
		}

		public override InspectorRegistry Where(Func<IInspector, bool> filter)
		{
			if (filter == null)
				throw new ArgumentNullException(nameof(filter));

			return new InspectorRegistry(
				m_registry
					.Values
					.Where(q => filter(q))
					.ToDictionary(s => s.Id)
			);
		}

		public override InspectorRegistry OfType<T>()
		{
			return new InspectorRegistry(
				m_registry
					.Values
					.Where(q => q is T)
					.ToDictionary(s => s.Id)
			);
		}

		public bool InspectPackage(PackageSpec spec, out PackageSpec overrideSpec)
		{
			// With no inspectors the method returns true and leaves the spec unchanged.
			overrideSpec = spec;
			foreach (var inspector in Query())
			{
				// A rejection stops the chain at once, and overrideSpec then holds whatever the
				// rejecting inspector gave back.
				if (!inspector.InspectPackage(spec, out overrideSpec))
					return false;
				// The next inspector gets the spec as rewritten here, not the one first passed in.
				spec = overrideSpec;
			}

			return true;
		}

		public bool InspectBefore(Code code, RunContext context)
		{
			// Returns false at the first inspector that rejects, so later inspectors are not
			// asked.
			foreach (var inspector in Query())
				if (!inspector.InspectBefore(code, context))
					return false;

			return true;
		}

		public void InspectAfter(Code code, RunContext context)
		{
			foreach (var inspector in Query())
				inspector.InspectAfter(code, context);
		}

		public void InspectException(Code code, RunContext context, Exception ex)
		{
			foreach (var inspector in Query())
				inspector.InspectException(code, context, ex);
		}
	}
}
