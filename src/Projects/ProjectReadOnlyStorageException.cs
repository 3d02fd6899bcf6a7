using Rhino.Runtime.Code.Storage;
using System;

namespace Rhino.Runtime.Code.Projects
{
  /// <summary>
  /// The exception that is thrown when a project is written to a storage
  /// that it only supports reading from.
  /// </summary>
  public class ProjectReadOnlyStorageException : InvalidStorageException
  {
    /// <summary>
    /// The Storage Filter supported on the read-only storage.
    /// </summary>
    public IStorageFilter StorageFilter { get; }

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="ProjectReadOnlyStorageException" /> class, containing the
    /// specified storage filter supported by the read-only storage.
    /// </summary>
    /// <param name="filter">The storage filter not supported for writing.</param>
    public ProjectReadOnlyStorageException(IStorageFilter filter)
      : base($"Project does not support writing to \"{filter.Description}\"")
    {
      StorageFilter = filter;
    }

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="ProjectReadOnlyStorageException" /> class, containing the
    /// specified storage filter supported by the read-only storage and an
    /// error message that describes the error.
    /// </summary>
    /// <param name="filter">The storage filter not supported for writing.</param>
    /// <param name="message">The message.</param>
    public ProjectReadOnlyStorageException(IStorageFilter filter, string message) : base(message)
    {
      StorageFilter = filter;
    }

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="ProjectReadOnlyStorageException" /> class, containing the
    /// specified storage filter supported by the read-only storage and an
    /// error message that describes the error, and an inner exception that is
    /// the cause of exception.
    /// </summary>
    /// <param name="filter">The storage filter not supported for writing.</param>
    /// <param name="message">The message.</param>
    /// <param name="inner">The inner exception.</param>
    public ProjectReadOnlyStorageException(IStorageFilter filter, string message, Exception inner) : base(message, inner)
    {
      StorageFilter = filter;
    }
  }
}
