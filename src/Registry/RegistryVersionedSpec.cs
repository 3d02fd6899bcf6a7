using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Rhino.Runtime.Code.Serialization;

namespace Rhino.Runtime.Code.Registry
{
  public class RegistryVersionedSpec : RegistrySpec
    , IEquatable<RegistryVersionedSpec>
    , IComparable<RegistryVersionedSpec>
    , IComparable
  {
    #region members

    /// <summary>
    /// Used for deserialization; Version keeps its Any default until Read replaces it.
    /// </summary>
    [DataConstructor]
    protected RegistryVersionedSpec() : base()
    {
    }

    /// <summary>
    /// A null version is rejected, not defaulted; the taxonomy-only constructor is the way to get
    /// Any.
    /// </summary>
    public RegistryVersionedSpec(SpecTaxonomy taxonomy, SpecVersion version) : base(taxonomy)
    {
      if (version is null)
      {
        throw new ArgumentNullException(nameof(version));
      }

      Version = version;
    }

    /// <summary>
    /// A System.Version reports unset Build and Revision as -1, so new Version(1, 2) becomes parts
    /// 1, 2, -1, -1.
    /// </summary>
    public RegistryVersionedSpec(SpecTaxonomy taxonomy, System.Version version) : base(taxonomy)
    {
      if (version is null)
      {
        throw new ArgumentNullException(nameof(version));
      }

      Version = new SpecVersion(version);
    }

    public RegistryVersionedSpec(string taxonomy) : this(taxonomy, SpecVersion.Any)
    {
    }

    public RegistryVersionedSpec(string taxonomy, SpecVersion version) : this((SpecTaxonomy)taxonomy, version)
    {
    }

    public RegistryVersionedSpec(string taxonomy, System.Version version) : base(taxonomy)
    {
      if (version is null)
      {
        throw new ArgumentNullException(nameof(version));
      }

      Version = new SpecVersion(version);
    }

    /// <summary>
    /// A blank version string yields Any through the cast, while a malformed one throws
    /// RegistryException from it.
    /// </summary>
    public RegistryVersionedSpec(string taxonomy, string version) : this((SpecTaxonomy)taxonomy, (SpecVersion)version)
    {
    }

    #endregion

    #region operators

    public static bool operator !=(RegistryVersionedSpec left, RegistryVersionedSpec right)
    {
      return !(left == right);
    }

    /// <summary>
    /// Two nulls are equal and null never equals a non-null spec; otherwise Equals compares
    /// taxonomy and version.
    /// </summary>
    public static bool operator ==(RegistryVersionedSpec left, RegistryVersionedSpec right)
    {
      if (left is null)
      {
        return right is null;
      }

      return left.Equals(right);
    }

    /// <summary>
    /// With a null side only a non-null left counts as greater, so x &gt; null is true and null
    /// &gt; null is false; otherwise taxonomy decides and version only settles a tie.
    /// </summary>
    public static bool operator >(RegistryVersionedSpec left, RegistryVersionedSpec right)
    {
      if (right is null || left is null)
      {
        return left is null != true;
      }

      var f = left.Taxon.CompareTo(right.Taxon);
      var v = left.Version.CompareTo(right.Version);
      return f > 0 || (f == 0 && v > 0);
    }

    /// <summary>
    /// With a null side the result is true only when right is non-null, so null &lt; x holds and
    /// null &lt; null does not.
    /// </summary>
    public static bool operator <(RegistryVersionedSpec left, RegistryVersionedSpec right)
    {
      if (left is null || right is null)
      {
        return right is null != true;
      }

      var f = left.Taxon.CompareTo(right.Taxon);
      var v = left.Version.CompareTo(right.Version);
      return f < 0 || (f == 0 && v < 0);
    }

    /// <summary>
    /// With a null side the result is true only when right is null, so null &gt;= null and x &gt;=
    /// null hold.
    /// </summary>
    public static bool operator >=(RegistryVersionedSpec left, RegistryVersionedSpec right)
    {
      if (right is null || left is null)
      {
        return right is null;
      }

      var f = left.Taxon.CompareTo(right.Taxon);
      var v = left.Version.CompareTo(right.Version);
      return f > 0 || (f == 0 && v >= 0);
    }

    /// <summary>
    /// With a null side the result is true only when left is null, so null &lt;= null and null
    /// &lt;= x hold.
    /// </summary>
    public static bool operator <=(RegistryVersionedSpec left, RegistryVersionedSpec right)
    {
      if (left is null || right is null)
      {
        return left is null;
      }

      var f = left.Taxon.CompareTo(right.Taxon);
      var v = left.Version.CompareTo(right.Version);
      return f < 0 || (f == 0 && v <= 0);
    }

    #endregion

    #region methods

    /// <summary>
    /// Taxonomy and version must each match by their own rule; a null other never matches.
    /// </summary>
    public virtual bool Matches(RegistryVersionedSpec other)
    {
      if (other is null)
      {
        return false;
      }

      return Taxon.Matches(other.Taxon) && Version.Matches(other.Version);
    }

    /// <summary>
    /// A spec that is not a RegistryVersionedSpec turns null through the as-cast and so never
    /// matches.
    /// </summary>
    public override bool Matches(RegistrySpec other)
    {
      return Matches(other as RegistryVersionedSpec);
    }

    /// <summary>
    /// A non-null spec sorts after null; the inherited comparison goes first and the version
    /// comparison only breaks a tie.
    /// </summary>
    public int CompareTo(RegistryVersionedSpec other)
    {
      if (other is null)
      {
        return 1;
      }

      var cf = base.CompareTo(other);
      if (cf == 0)
      {
        return Version.CompareTo(other.Version);
      }

      return cf;
    }

    /// <summary>
    /// Both taxonomy and version must be equal; through the overloads below, a plain RegistrySpec
    /// or any other type compares unequal.
    /// </summary>
    public bool Equals(RegistryVersionedSpec other)
    {
      if (other is null)
      {
        return false;
      }

      return Taxon.Equals(other.Taxon) && Version.Equals(other.Version);
    }

    public override bool Equals(RegistrySpec other)
    {
      return Equals(other as RegistryVersionedSpec);
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as RegistryVersionedSpec);
    }

    /// <summary>
    /// Hashes the same two fields Equals compares, so equal specs hash alike; unchecked lets the
    /// multiply-add wrap on overflow.
    /// </summary>
    public override int GetHashCode()
    {
      unchecked
      {
        int hash = 17;
        hash = hash * 23 + Taxon.GetHashCode();
        hash = hash * 23 + Version.GetHashCode();
        return hash;
      }
    }

    public override string ToString()
    {
      return string.Format("{0}@{1}", Taxon.Id, Version);
    }

    /// <summary>
    /// Base fields are read first; a blank stored version comes back as Any through the cast, and a
    /// malformed one throws RegistryException.
    /// </summary>
    public override void Read(IReader reader)
    {
      base.Read(reader);
      Version = (SpecVersion)reader.ReadString("version");
    }

    /// <summary>
    /// Writes Id rather than ToString, so the patch part, which ToString hides when zero, survives
    /// a round trip through Read.
    /// </summary>
    public override void Write(IWriter writer)
    {
      base.Write(writer);
      writer.WriteString("version", Version.Id);
    }

    #endregion

    #region static - methods

    /// <summary>
    /// Reads spec from its end: a trailing run of digits, dots and '*' becomes the version, and a
    /// separator or letter met after it starts the taxonomy. Characters that are not letters,
    /// digits or the listed punctuation are dropped. spec must not be null, since Trim is called on
    /// it.
    /// </summary>
    protected static bool TryParse(string spec, out SpecTaxonomy taxonomy, out SpecVersion version)
    {
      taxonomy = null;
      version = null;

      spec = spec.Trim();
      var taxon = string.Empty;
      var versn = string.Empty;

      var isNumeric = false;

      // Invariant state machine
      // 0 : reading, nothing confirmed
      // 2 : reading, assume version
      // 4 : reading, taxon confirmed
      var state = 0;

      // Each character is prepended to taxon or versn, so both strings keep their original
      // left-to-right order.
      var reversed = spec.Reverse();
      foreach (var c in reversed)
      {
        switch (c)
        {
          // A separator closes any version region; once the taxon is confirmed, further separators
          // are dropped.
          case '@':
          case ':':
            if (state == 0 || state == 2)
            {
              state = 4;
            }
            continue;

          // Read first, a space or dash opens a version region and clears letters gathered so far;
          // inside a version region it confirms the taxon.
          case ' ':
          case '-':
            switch (state)
            {
              case 0: state = 2; versn = string.Empty; break;
              case 2: state = 4; break;
            }
            continue;

          // A dot read before any version character sends the text to the taxon: "a.b" gives versn
          // "b" and taxon "a.", rejoined below as "a.b".
          case '.':
            switch (state)
            {
              case 0: state = 4; taxon = c + taxon; break;
              case 2: versn = c + versn; break;
              case 4: taxon = c + taxon; break;
            }
            continue;

          // A trailing '*' opens the version as a wildcard without setting isNumeric, so it
          // survives below only if it parses as a version.
          case '*':
            switch (state)
            {
              case 0: state = 2; versn = c + string.Empty; break;
              case 2: versn = c + versn; break;
              case 4: taxon = c + taxon; break;
            }
            continue;
        }

        if (char.IsDigit(c))
        {
          switch (state)
          {
            case 0: state = 2; versn = c + string.Empty; isNumeric = true; break;
            case 2: versn = c + versn; break;
            case 4: taxon = c + taxon; break;
          }
          continue;
        }

        // Letters read first are held as version text; a letter inside a version region starts the
        // taxon, so in "v2" the '2' is the version and 'v' the taxon.
        if (char.IsLetter(c))
        {
          switch (state)
          {
            case 0: versn = c + versn; break;
            case 2: state = 4; taxon = c + taxon; break;
            case 4: taxon = c + taxon; break;
          }
        }
      }

      // Version text that neither began with a digit nor parses as a version goes back onto the
      // taxon, so "foo" alone ends as taxon "foo" with an empty version; numeric text stays and
      // can fail the whole parse.
      if (!isNumeric && !SpecVersion.TryParse(versn, out var _))
      {
        taxon = taxon + versn;
        versn = string.Empty;
      }

      return TryParse(taxon, versn, out taxonomy, out version);
    }

    /// <summary>
    /// The taxonomy must parse first; a blank version then means Any, otherwise a failed version
    /// parse returns false with version null and taxonomy still set.
    /// </summary>
    private static bool TryParse(string taxon, string versn, out SpecTaxonomy taxonomy, out SpecVersion version)
    {
      version = null;
      if (SpecTaxonomy.TryParse(taxon, out taxonomy))
      {
        version = SpecVersion.Any;
        var spec = versn;
        return string.IsNullOrWhiteSpace(spec) || SpecVersion.TryParse(spec, out version);
      }

      return false;
    }

    #endregion

    #region classes - protected

    /// <summary>
    /// Four int parts held by the base class, with -1 for an open part; a part may be specific only
    /// if the part before it is, so TryParse accepts "1.*" but rejects "*.2".
    /// </summary>
    public sealed class SpecVersion : RegistryProperty<int>
    {
      /// <summary>
      /// Each dotted piece must be plain decimal digits, so signs, spaces and empty pieces fail.
      /// </summary>
      private static readonly Regex s_partPattern = new Regex("^(?<part>[0-9]+)$", RegexOptions.IgnoreCase);

      /// <summary>
      /// Computed once at construction and returned by ToVersion.
      /// </summary>
      private readonly Version _version;

      #region static - parse and checks

      /// <summary>
      /// Every part open; blank version strings map to this shared instance.
      /// </summary>
      public static SpecVersion Any { get; } = new SpecVersion();

      /// <summary>
      /// Unlike the explicit cast, blank text returns false here instead of Any; the parts must
      /// parse and pass the ordering check.
      /// </summary>
      public static bool TryParse(string ver, out SpecVersion version)
      {
        version = null;
        if (TryGetParts(ver, out var parts, out var errorMsg) && TryCheckParts(-1, parts[0], parts[1], parts[2], parts[3], out errorMsg))
        {
          version = new SpecVersion(parts[0], parts[1], parts[2], parts[3]);
          return true;
        }

        return false;
      }

      #endregion

      #region constructors

      /// <summary>
      /// No parts are passed, so all four keep the base's initial value; Any is built this way.
      /// </summary>
      public SpecVersion() : base(4, -1)
      {
        _version = GetVersion();
        Id = GetId();
      }

      /// <summary>
      /// Each part is checked against the one before; negatives are normalized to -1, and a
      /// specific part after an open one throws RegistryException.
      /// </summary>
      public SpecVersion(int major) : base(4, -1, major)
      {
        if (TryCheckPart(m_partAny, "Major", m_parts[0], 0, out var value, out var errorMsg))
        {
          m_parts[0] = value;
        }
        else
        {
          throw new RegistryException(errorMsg);
        }

        _version = GetVersion();
        Id = GetId();
      }

      public SpecVersion(int major, int minor) : base(4, -1, major, minor)
      {
        if (TryCheckPart(m_partAny, "Major", m_parts[0], 0, out var value, out var errorMsg))
        {
          m_parts[0] = value;
        }
        else
        {
          throw new RegistryException(errorMsg);
        }

        if (TryCheckPart(m_partAny, "Minor", m_parts[1], m_parts[0], out value, out errorMsg))
        {
          m_parts[1] = value;
        }
        else
        {
          throw new RegistryException(errorMsg);
        }

        _version = GetVersion();
        Id = GetId();
      }

      public SpecVersion(int major, int minor, int patch) : base(4, -1, major, minor, patch)
      {
        if (TryCheckPart(m_partAny, "Major", m_parts[0], 0, out var value, out var errorMsg))
        {
          m_parts[0] = value;
        }
        else
        {
          throw new RegistryException(errorMsg);
        }

        if (TryCheckPart(m_partAny, "Minor", m_parts[1], m_parts[0], out value, out errorMsg))
        {
          m_parts[1] = value;
        }
        else
        {
          throw new RegistryException(errorMsg);
        }

        if (TryCheckPart(m_partAny, "Patch", m_parts[2], m_parts[1], out value, out errorMsg))
        {
          m_parts[2] = value;
        }
        else
        {
          throw new RegistryException(errorMsg);
        }

        _version = GetVersion();
        Id = GetId();
      }

      /// <summary>
      /// Same chain over all four parts, each checked against the stored value of the part before
      /// it.
      /// </summary>
      public SpecVersion(int major, int minor, int patch, int build) : base(4, -1, major, minor, patch, build)
      {
        if (TryCheckPart(m_partAny, "Major", m_parts[0], 0, out var value, out var errorMsg))
        {
          m_parts[0] = value;
        }
        else
        {
          throw new RegistryException(errorMsg);
        }

        if (TryCheckPart(m_partAny, "Minor", m_parts[1], m_parts[0], out value, out errorMsg))
        {
          m_parts[1] = value;
        }
        else
        {
          throw new RegistryException(errorMsg);
        }

        if (TryCheckPart(m_partAny, "Patch", m_parts[2], m_parts[1], out value, out errorMsg))
        {
          m_parts[2] = value;
        }
        else
        {
          throw new RegistryException(errorMsg);
        }

        if (TryCheckPart(m_partAny, "Build", m_parts[3], m_parts[2], out value, out errorMsg))
        {
          m_parts[3] = value;
        }
        else
        {
          throw new RegistryException(errorMsg);
        }

        _version = GetVersion();
        Id = GetId();
      }

      /// <summary>
      /// Revision maps to the Build part, and unset System.Version fields arrive as -1.
      /// </summary>
      public SpecVersion(Version version) : base(4, -1, version.Major, version.Minor, version.Build, version.Revision)
      {
        if (TryCheckPart(m_partAny, "Major", m_parts[0], 0, out var value, out var errorMsg))
        {
          m_parts[0] = value;
        }
        else
        {
          throw new RegistryException(errorMsg);
        }

        if (TryCheckPart(m_partAny, "Minor", m_parts[1], m_parts[0], out value, out errorMsg))
        {
          m_parts[1] = value;
        }
        else
        {
          throw new RegistryException(errorMsg);
        }

        if (TryCheckPart(m_partAny, "Patch", m_parts[2], m_parts[1], out value, out errorMsg))
        {
          m_parts[2] = value;
        }
        else
        {
          throw new RegistryException(errorMsg);
        }

        if (TryCheckPart(m_partAny, "Build", m_parts[3], m_parts[2], out value, out errorMsg))
        {
          m_parts[3] = value;
        }
        else
        {
          throw new RegistryException(errorMsg);
        }

        _version = GetVersion();
        Id = GetId();
      }

      #endregion

      #region members - properties

      public int Major => m_parts[0];
      public int Minor => m_parts[1];
      public int Patch => m_parts[2];
      public int Build => m_parts[3];

      /// <summary>
      /// Copies keeping only the leading parts, so 8.1.3 gives 8 with the rest open, and 8.1 for
      /// OfMajorAndMinor.
      /// </summary>
      public SpecVersion OfMajor => new SpecVersion(Major);
      public SpecVersion OfMajorAndMinor => new SpecVersion(Major, Minor);

      #endregion

      #region implementation - RegistryProperty<int>

      /// <summary>
      /// Plain integer order for single parts, for use by the base class.
      /// </summary>
      protected override int CompareParts(int left, int right)
      {
        return left.CompareTo(right);
      }

      #endregion

      #region methods - public

      public Version ToVersion()
      {
        return _version;
      }

      #endregion

      #region methods - casts

      /// <summary>
      /// Blank text gives Any; parsing here skips the ordering check, and the four-int constructor
      /// enforces it by throwing RegistryException.
      /// </summary>
      public static explicit operator SpecVersion(string version)
      {
        if (string.IsNullOrWhiteSpace(version))
        {
          return Any;
        }

        var isOk = TryGetParts(version, out var parts, out var errorMsg);
        if (!isOk)
        {
          throw new RegistryException(errorMsg);
        }

        return new SpecVersion(parts[0], parts[1], parts[2], parts[3]);
      }

      /// <summary>
      /// Throws a plain Exception when Major is open; later parts may still be open.
      /// </summary>
      public void EnsureSpecific()
      {
        if (Major == m_partAny)
        {
          throw new Exception("Major must be specific");
        }
      }

      public override string ToString()
      {
        var spec = new StringBuilder();
        spec.Append((Major == m_partAny) ? "*" : Major.ToString());
        spec.Append('.');
        spec.Append((Minor == m_partAny) ? "*" : Minor.ToString());
        if (Patch > 0 || Build > 0)
        {
          spec.Append('.');
          spec.Append(Patch);
          if (Build > 0)
          {
            spec.Append('.');
            spec.Append(Build);
          }
        }

        return spec.ToString();
      }

      #endregion

      #region methods - private

      /// <summary>
      /// An open major or minor becomes 0, and an open patch or build shortens the result: Any
      /// gives 0.0, and a build is included only when patch is set.
      /// </summary>
      private Version GetVersion()
      {
        var major = (Major == -1) ? 0 : Major;
        var minor = (Minor == -1) ? 0 : Minor;
        if (Patch >= 0)
        {
          if (Build >= 0)
          {
            return new Version(major, minor, Patch, Build);
          }

          return new Version(major, minor, Patch);
        }

        return new Version(major, minor);
      }

      private string GetId()
      {
        var id = new StringBuilder();
        var index = 0;
        var last = 3;
        var hasBuild = Build >= 0;
        foreach (var part in m_parts)
        {
          id.Append(part.Equals(m_partAny) ? "*" : part.ToString());
          if (index < last)
          {
            if (index == last - 1 && !hasBuild)
            {
              break;
            }

            id.Append('.');
          }

          index++;
        }

        return id.ToString();
      }

      #endregion

      #region static - parse and checks

      /// <summary>
      /// Checks the parts in order, each against the normalized part before it, and stops at the
      /// first failure with its message.
      /// </summary>
      private static bool TryCheckParts(int partAny, int major, int minor, int patch, int build, out string errorMsg)
      {
        if (!TryCheckPart(partAny, "Major", major, 0, out var value, out errorMsg))
        {
          return false;
        }

        major = value;
        if (!TryCheckPart(partAny, "Minor", minor, major, out value, out errorMsg))
        {
          return false;
        }

        minor = value;
        if (!TryCheckPart(partAny, "Patch", patch, minor, out value, out errorMsg))
        {
          return false;
        }

        patch = value;
        if (!TryCheckPart(partAny, "Build", build, patch, out value, out errorMsg))
        {
          return false;
        }

        return true;
      }

      /// <summary>
      /// A specific value after an open previous part fails; otherwise any negative value becomes
      /// -1, so -5 after a specific part is stored as -1.
      /// </summary>
      private static bool TryCheckPart(int partAny, string name, int value, int previous, out int vvalue, out string errorMsg)
      {
        vvalue = 0;
        errorMsg = null;
        if (previous == partAny && value != partAny)
        {
          errorMsg = name + " value can not be more stringent than previous filter";
          return false;
        }

        vvalue = (value > -1) ? value : -1;
        return true;
      }

      /// <summary>
      /// Splits on dots into at most four pieces and leaves missing ones at -1, so "1.2" gives 1,
      /// 2, -1, -1. "*" and "-1" also leave a piece open, while "1.x" or a number too large for int
      /// fails with a message.
      /// </summary>
      private static bool TryGetParts(string version, out int[] parts, out string errorMsg)
      {
        parts = null;
        errorMsg = null;
        if (string.IsNullOrWhiteSpace(version))
        {
          errorMsg = "Null or empty version";
          return false;
        }

        version = version.Trim();
        parts = new[] { -1, -1, -1, -1 };
        var vparts = version.Split('.');
        if (vparts.Length > parts.Length)
        {
          errorMsg = "Version can only have 4 parts";
          return false;
        }

        for (var i = 0; i < vparts.Length; ++i)
        {
          if (i >= parts.Length)
          {
            break;
          }

          var part = vparts[i];
          if ("*" == part || "-1" == part)
          {
            continue;
          }

          var match = s_partPattern.Match(part);
          if (match.Success && int.TryParse(match.Groups["part"].Value, out var value))
          {
            parts[i] = value;
          }
          else
          {
            errorMsg = part + " value must be a number";
            return false;
          }
        }

        return true;
      }

      #endregion
    }

    #endregion

    #region properties - public

    /// <summary>
    /// Starts as Any; only this class and subclasses can replace it, through the constructors and
    /// Read.
    /// </summary>
    public SpecVersion Version { get; protected set; } = SpecVersion.Any;

    #endregion
  }
}
