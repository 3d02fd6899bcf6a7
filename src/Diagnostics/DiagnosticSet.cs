/*
 * A concurrent set of diagnostics that, when enumerated, hides any item failing the severity
 * filter or any of the extra filters. Set stores only the items that pass the filters as they
 * stand at that moment. Changes to the underlying set are reported through
 * OnDiagnosticsSetChanged, which subclasses can override.
 */
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Runtime.Code.Diagnostics
{
    public abstract class DiagnosticSet : ConcurrentHashSet<Diagnostic>
    {
        public DiagnosticFilterSet Filters { get; } = new DiagnosticFilterSet();
        public DiagnosticSeverityFilter SeverityFilter { get; } = new DiagnosticSeverityFilter();

        protected DiagnosticSet()
        {
        }

        protected DiagnosticSet(IEnumerable<Diagnostic> diagnostics)
            : base(diagnostics)
        {
        }

        /// <summary>
        /// Checks every stored item, including the ones that enumeration hides.
        /// </summary>
        public bool Any(DiagnosticSeverity severity)
        {
            return m_items.Any(d => d.Severity == severity);
        }

        /// <summary>
        /// Filtering also happens here, on the way in, so items that fail now are not passed to
        /// Reset and do not come back if the filters are relaxed later.
        /// </summary>
        public void Set(IEnumerable<Diagnostic> diagnostics)
        {
            Reset(
                diagnostics
                    .Where(d =>
                        SeverityFilter.Matches(d)
                        && Filters.All(f => f.Matches(d))
                    )
                );

            OnDiagnosticsSetChanged();
        }

        public void Clear()
        {
            LockAndClear();
        }

        /// <summary>
        /// The filters are read lazily at each step of enumeration, so changing them affects
        /// enumerations already in progress.
        /// </summary>
        public override IEnumerator<Diagnostic> GetEnumerator()
        {
            using var items = base.GetEnumerator();
            while (items.MoveNext())
            {
                var d = items.Current;
                if (
                    SeverityFilter.Matches(d)
                    && Filters.All(f => f.Matches(d))
                )
                {
                    yield return d;
                }
            }
        }

        protected sealed override void OnHashSetChanged()
        {
            base.OnHashSetChanged();
            OnDiagnosticsSetChanged();
        }

        protected virtual void OnDiagnosticsSetChanged()
        {
        }
    }
}
