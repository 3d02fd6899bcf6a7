/*
 * Describes one node of a project traversal at a ProjectPath, listing its paths and codes.
 */
using Rhino.Runtime.Code.Serialization;
using System.Collections.Generic;

namespace Rhino.Runtime.Code.Projects
{
    public interface IProjectShelf : ILibraryShelf
    {
        ProjectPath Path { get; }

        IEnumerable<ProjectPath> GetPaths();
        IEnumerable<ProjectCode> GetCodes();
    }

    public enum ProjectCodeExposure
    {
        /// <summary>
        /// The EnumValueName strings are separate from the member names; ExposeLegacy and
        /// ExcludeUnsupported carry the shorter strings "legacy" and "unsupported".
        /// </summary>
        [EnumValueName("expose")] Expose,
        [EnumValueName("legacy")] ExposeLegacy,
        [EnumValueName("exclude")] Exclude,
        [EnumValueName("unsupported")] ExcludeUnsupported,
    }
}
