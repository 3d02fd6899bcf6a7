using Rhino.Runtime.Code.Environments;
using System.Reflection;

namespace Rhino.Runtime.Code.Languages
{
  /// <summary>
  /// Represents resource that is embedded in an assembly.
  /// </summary>
  public class RuntimePackage : EmbeddedResource
  {
    /// <summary>
    /// Gets the unique identifier of the <see cref="IRuntime"/> this <see cref="RuntimePackage"/> was generated for.
    /// </summary>
    public string Id { get; }
    public TargetArchitecture Architecture { get;  }
    public PackageVersion Version { get; protected set; }

    /// <summary>
    /// Constructs a new instance of the <see cref="RuntimePackage"/> class.
    /// </summary>
    /// <param name="id"></param>
    /// <param name="key">The unique key of the resource .</param>
    /// <param name="assembly">The assembly containing the embedded resource.</param>
    /// <param name="architecture"></param>
    public RuntimePackage(string id, Assembly assembly, string key, TargetArchitecture architecture = TargetArchitecture.Any) : base(assembly, key)
    {
      Id = id;
      Architecture = architecture;
      Version = new PackageVersion(assembly.GetName().Version);
    }

    /// <summary>
    /// Gets the file name used to extract the embedded resource.
    /// </summary>
    protected override string GetExtractFileName()
    {
      var randomId = System.Guid.NewGuid().ToString().ToLower().Substring(0, 8);
      return $"{ResourceKey}.{randomId}";
    }
  }
}
