/*
 * Describes a project's name, version, publisher, descriptive texts, URL and image, with value
 * equality and serialization. Public setters go through virtual On*Set hooks that replace null
 * with empty sentinels. The Read methods assign fields directly, so those hooks do not run during
 * deserialization. Name and version are always read and written. The other fields are optional and
 * are skipped on write when blank, invalid or empty.
 */
using System;
using Rhino.Runtime.Code.Display;
using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;

namespace Rhino.Runtime.Code.Projects
{
  public class ProjectIdentity : ISerializable
  {
    #region Fields

    /// <summary>
    /// Fields start at empty sentinels rather than null, so comparison and hashing can call members
    /// on them.
    /// </summary>
    protected ImageSet m_image = ImageSet.Empty;
    protected string m_name = string.Empty;
    protected ProjectVersion m_version = ProjectVersion.Default;
    protected PublisherIdentity m_publisher = PublisherIdentity.Empty;
    protected string m_description = string.Empty;
    protected string m_copyright = string.Empty;
    protected string m_license = string.Empty;
    protected Uri m_url = StorageExtensions.EmptyUri;

    #endregion

    #region Constructors

    [DataConstructor]
    public ProjectIdentity()
    { }

    /// <summary>
    /// Assigns both values as given, without the null handling the property setters apply.
    /// </summary>
    public ProjectIdentity(string name, ProjectVersion version)
    {
      m_name = name;
      m_version = version;
    }

    /// <summary>
    /// Copies every field by plain assignment; no setter hook runs.
    /// </summary>
    public ProjectIdentity(ProjectIdentity identity)
    {
      m_name = identity.m_name;
      m_version = identity.m_version;
      m_publisher = identity.m_publisher;
      m_description = identity.m_description;
      m_copyright = identity.m_copyright;
      m_license = identity.m_license;
      m_url = identity.m_url;
      m_image = identity.m_image;
    }

    #endregion

    #region Operators

    public static bool operator !=(ProjectIdentity left, ProjectIdentity right)
    {
      return !(left == right);
    }

    /// <summary>
    /// Two nulls are equal, and null never equals an instance. The object casts keep these checks
    /// from calling this operator again.
    /// </summary>
    public static bool operator ==(ProjectIdentity left, ProjectIdentity right)
    {
      if ((object)left == null)
        return ((object)right == null);

      return left.Equals(right);
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Each property setter delegates to its On*Set hook, so subclasses can intercept or adjust
    /// assignments.
    /// </summary>
    public virtual string Name
    {
      get { return m_name; }
      set { OnNameSet(value); }
    }

    public virtual ProjectVersion Version
    {
      get { return m_version; }
      set { OnVersionSet(value); }
    }

    public virtual PublisherIdentity Publisher
    {
      get { return m_publisher; }
      set { OnPublisherSet(value); }
    }

    public virtual string Description
    {
      get { return m_description; }
      set { OnDescriptionSet(value); }
    }

    public virtual string Copyright
    {
      get { return m_copyright; }
      set { OnCopyrightSet(value); }
    }

    public virtual string License
    {
      get { return m_license; }
      set { OnLicenseSet(value); }
    }

    public virtual Uri Url
    {
      get { return m_url; }
      set { OnUrlSet(value); }
    }

    public virtual ImageSet Image
    {
      get { return m_image; }
      set { OnImageSet(value); }
    }

    #endregion

    #region IEquatable<ProjectIdentity> Members

    /// <summary>
    /// Compares all eight fields with their own Equals; all must match for the identities to be
    /// equal.
    /// </summary>
    public bool Equals(ProjectIdentity other)
    {
      if (other == null)
        return false;

      return (this.m_name.Equals(other.m_name)) &&
             (this.m_version.Equals(other.m_version)) &&
             (this.m_publisher.Equals(other.m_publisher)) &&
             (this.m_description.Equals(other.m_description)) &&
             (this.m_copyright.Equals(other.m_copyright)) &&
             (this.m_license.Equals(other.m_license)) &&
             (this.m_url.Equals(other.m_url)) &&
             (this.m_image.Equals(other.m_image));
    }

    #endregion

    #region Object Members

    public override bool Equals(object obj)
    {
      return Equals(obj as ProjectIdentity);
    }

    /// <summary>
    /// Hashes only name, version and publisher, a subset of the fields Equals compares, so equal
    /// identities always share a hash. The seed is 17 * 23 = 391. Each step multiplies by 23 and
    /// adds the next hash, wrapping on overflow because of unchecked.
    /// </summary>
    public override int GetHashCode()
    {
      return unchecked((((((17 * 23) + m_name.GetHashCode()) * 23) + m_version.GetHashCode()) * 23) + m_publisher.GetHashCode());
    }

    /// <summary>
    /// Formats the name followed by the version in parentheses; it uses the property getters, so
    /// overrides apply.
    /// </summary>
    public override string ToString()
    {
      return string.Format("{0} ({1})", Name, Version);
    }

    #endregion

    #region Events

    protected virtual void OnNameSet(string name)
    {
      m_name = name ?? string.Empty;
    }

    /// <summary>
    /// Version is stored as given; unlike the other hooks it has no null fallback.
    /// </summary>
    protected virtual void OnVersionSet(ProjectVersion version)
    {
      m_version = version;
    }

    protected virtual void OnPublisherSet(PublisherIdentity publisher)
    {
      m_publisher = publisher ?? PublisherIdentity.Empty;
    }

    protected virtual void OnDescriptionSet(string description)
    {
      m_description = description ?? string.Empty;
    }

    protected virtual void OnCopyrightSet(string copyright)
    {
      m_copyright = copyright ?? string.Empty;
    }

    protected virtual void OnLicenseSet(string license)
    {
      m_license = license ?? string.Empty;
    }

    protected virtual void OnUrlSet(Uri url)
    {
      m_url = url ?? StorageExtensions.EmptyUri;
    }

    protected virtual void OnImageSet(ImageSet image)
    {
      m_image = image ?? ImageSet.Empty;
    }

    #endregion

    #region ISerializable Members

    /// <summary>
    /// Keys are read in the same order Write emits them.
    /// </summary>
    public virtual void Read(IReader reader)
    {
      ReadName(reader, "name");
      ReadVersion(reader, "version");
      ReadPublisher(reader, "publisher");
      ReadDescription(reader, "description");
      ReadCopyright(reader, "copyright");
      ReadLicense(reader, "license");
      ReadUrl(reader, "url");
      ReadImage(reader, "image");
    }

    /// <summary>
    /// Name and version use required reads. The remaining Read methods keep the current value when
    /// their key is absent.
    /// </summary>
    protected virtual void ReadName(IReader reader, string name)
    {
      m_name = reader.ReadString(name);
    }

    protected virtual void ReadVersion(IReader reader, string name)
    {
      m_version = reader.Read<ProjectVersion>(name);
    }

    /// <summary>
    /// A stored publisher that is not valid is ignored, and the current publisher stays.
    /// </summary>
    protected virtual void ReadPublisher(IReader reader, string name)
    {
      if (reader.TryRead<PublisherIdentity>(name, out PublisherIdentity publisher) && publisher.IsValid)
      {
        m_publisher = publisher;
      }
    }

    protected virtual void ReadDescription(IReader reader, string name)
    {
      if (reader.TryReadString(name, out string description))
      {
        m_description = description;
      }
    }

    protected virtual void ReadCopyright(IReader reader, string name)
    {
      if (reader.TryReadString(name, out string copyright))
      {
        m_copyright = copyright;
      }
    }

    protected virtual void ReadLicense(IReader reader, string name)
    {
      if (reader.TryReadString(name, out string license))
      {
        m_license = license;
      }
    }

    protected virtual void ReadUrl(IReader reader, string name)
    {
      if (reader.TryReadUri(name, out Uri url))
      {
        m_url = url;
      }
    }

    protected virtual void ReadImage(IReader reader, string name)
    {
      if (reader.TryRead(name, out ImageSet image))
      {
        m_image = image;
      }
    }

    public virtual void Write(IWriter writer)
    {
      WriteName(writer, "name");
      WriteVersion(writer, "version");
      WritePublisher(writer, "publisher");
      WriteDescription(writer, "description");
      WriteCopyright(writer, "copyright");
      WriteLicense(writer, "license");
      WriteUrl(writer, "url");
      WriteImage(writer, "image");
    }

    protected virtual void WriteName(IWriter writer, string name)
    {
      writer.WriteString(name, m_name);
    }

    protected virtual void WriteVersion(IWriter writer, string name)
    {
      writer.Write(name, m_version);
    }

    /// <summary>
    /// Checks the virtual Publisher getter and then the field's validity. An invalid publisher is
    /// left out, which matches ReadPublisher ignoring one.
    /// </summary>
    protected virtual void WritePublisher(IWriter writer, string name)
    {
      if (Publisher != null && m_publisher.IsValid)
      {
        writer.Write(name, m_publisher);
      }
    }

    protected virtual void WriteDescription(IWriter writer, string name)
    {
      if (!string.IsNullOrWhiteSpace(m_description))
      {
        writer.WriteString(name, m_description);
      }
    }

    protected virtual void WriteCopyright(IWriter writer, string name)
    {
      if (!string.IsNullOrWhiteSpace(m_copyright))
      {
        writer.WriteString(name, m_copyright);
      }
    }

    protected virtual void WriteLicense(IWriter writer, string name)
    {
      if (!string.IsNullOrWhiteSpace(m_license))
      {
        writer.WriteString(name, m_license);
      }
    }

    /// <summary>
    /// The empty sentinel URI is not written, so a fresh instance reads back with its default URL.
    /// </summary>
    protected virtual void WriteUrl(IWriter writer, string name)
    {
      if (m_url != null && !m_url.Equals(StorageExtensions.EmptyUri))
      {
        writer.WriteUri(name, m_url);
      }
    }

    /// <summary>
    /// Only an image set that actually holds an image is written.
    /// </summary>
    protected virtual void WriteImage(IWriter writer, string name)
    {
      if (m_image.HasImage)
      {
        writer.Write(name, m_image);
      }
    }

    #endregion
  }
}
