#region Usings

using System;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;
using Rhino.Runtime.Code.Serialization;

#endregion

namespace Rhino.Runtime.Code.Registry {
  public abstract class RegistrySpec
    : IEquatable<RegistrySpec>, ISerializable, IComparable<RegistrySpec>, IComparable {

      #region Class: RegistrySpec.SpecTaxonomy
      public sealed class SpecTaxonomy : RegistryProperty<string> {
        #region TryParse
        /// <summary>
        /// Converts the string representation of a taxon to its <see cref="RegistrySpec.SpecTaxonomy"/>
        /// equivalent. A return value indicates whether the conversion succeeded or failed.
        /// </summary>
        /// <param name="taxon">A string containing a taxon to convert.</param>
        /// <param name="taxonomy">
        /// When this method returns, contains the <see cref="RegistrySpec.SpecTaxonomy"/> equivalent
        /// of the taxon contained in value, if the conversion succeeded, or <b>null</b> if the
        /// conversion failed. The conversion fails if the taxon parameter is <b>null</b>, is not
        /// <see cref="TryParse(string,out RegistrySpec.SpecTaxonomy)"/> in a valid format. This parameter is
        /// passed uninitialized.
        /// </param>
        /// <returns><b>true</b> if value was converted successfully; otherwise, <b>false</b>.</returns>
        public static bool TryParse(string taxon, out SpecTaxonomy taxonomy) {
          taxonomy = null;

          string[] parts;
          string errorMsg;
          if(!TryGetParts(taxon, out parts, out errorMsg))
            return false;

          if(!TryCheckParts("*", parts[0], parts[1], parts[2], out errorMsg))
            return false;

          taxonomy = new SpecTaxonomy(parts[0], parts[1], parts[2]);
          return true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets <see cref="SpecTaxonomy"/> instance that identifies any registry-item
        /// independent of developer, implementation or family.
        /// It is equivalent to passing an empty or null string to the parsing method:
        /// <see cref="TryParse(string,out RegistrySpec.SpecTaxonomy)"/>
        /// </summary>
        public static SpecTaxonomy Any {
          get;
        } = new SpecTaxonomy();

        private static readonly Regex s_partPattern = new Regex("^(?<part>[A-Za-z0-9]+)$", RegexOptions.IgnoreCase);

        /// <summary>
        /// The author-managed part of this <see cref="RegistrySpec.SpecTaxonomy"/> [Developer.Implementation.Family].
        /// </summary>
        public string Family { get { return m_parts[0]; } }

        /// <summary>
        /// The developer managed part of this <see cref="RegistrySpec.SpecTaxonomy"/> [Developer.Implementation.Family].
        /// </summary>
        public string Implementation { get { return m_parts[1]; } }

        /// <summary>
        /// The Id-Finder assigned part of this <see cref="RegistrySpec.SpecTaxonomy"/> [Developer.Implementation.Family].
        /// </summary>
        public string Developer { get { return m_parts[2]; } }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrySpec.SpecTaxonomy"/> class.
        /// </summary>
        public SpecTaxonomy()
          : base(3, "*") {
          Id = GetId();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrySpec.SpecTaxonomy"/> class. 
        /// </summary>
        /// <param name="family">The author supplied category-type</param>
        /// <exception cref="RegistryException">When one or more arguments are not valid.</exception>
        public SpecTaxonomy(string family)
          : base(3, "*", family) {
          string errorMsg;
          if(!TryCheckPart(m_partAny, "Family", family, string.Empty, out errorMsg))
            throw new RegistryException(errorMsg);
          Id = GetId();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrySpec.SpecTaxonomy"/> class.
        /// </summary>
        /// <param name="implementation">The developer supplied category-type</param>
        /// <param name="family">The author supplied category-type</param>
        /// <exception cref="RegistryException">When one or more arguments are not valid.</exception>
        public SpecTaxonomy(string implementation, string family)
          : base(3, "*", family, implementation) {
          string errorMsg;
          if(!TryCheckPart(m_partAny, "Family", family, string.Empty, out errorMsg))
            throw new RegistryException(errorMsg);
          if(!TryCheckPart(m_partAny, "Implementation", implementation, family, out errorMsg))
            throw new RegistryException(errorMsg);
          Id = GetId();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrySpec.SpecTaxonomy"/> class.
        /// </summary>
        /// <param name="developer">The Id-finder assigned category-type</param>
        /// <param name="implementation">The developer supplied category-type</param>
        /// <param name="family">The author supplied category-type</param>
        /// <exception cref="RegistryException">When one or more arguments are not valid.</exception>
        public SpecTaxonomy(string developer, string implementation, string family)
          : base(3, "*", family, implementation, developer) {
          string errorMsg;
          if(!TryCheckParts(m_partAny, developer, implementation, family, out errorMsg))
            throw new RegistryException(errorMsg);
          Id = GetId();
        }
        #endregion

        #region Methods
        #region IReflectionCategory
        private string GetId() {
          var builder = new StringBuilder();
          var ix = 0;
          foreach (var part in m_parts.Reverse()) {
            builder.Append(part);
            if (ix < m_partCount - 1)
              builder.Append(CHAR_SEPARATOR);
            ix++;
          }
          return builder.ToString();
        }
        #endregion

        /// <summary>
        /// Creates a <see cref="RegistrySpec.SpecTaxonomy"/> filter representing any developer
        /// and/or implementation but limits the result to the specified Category.
        /// </summary>
        public SpecTaxonomy OfFamily {
          get { return new SpecTaxonomy(m_partAny, m_partAny, Family); }
        }

        /// <summary>
        /// Creates a <see cref="RegistrySpec.SpecTaxonomy"/> filter representing any developer
        /// but limits the result to the specified Category and Implementation.
        /// </summary>
        public SpecTaxonomy OfFamilyAndImplementation {
          get { return new SpecTaxonomy(m_partAny, Implementation, Family); }
        }

        private static bool TryCheckParts(string partAny, string developer, string implementation, string family, out string errorMsg) {
          if (!TryCheckPart(partAny, "Family", family, string.Empty, out errorMsg))
            return false;
          if (!TryCheckPart(partAny, "Implementation", implementation, family, out errorMsg))
            return false;
          if (!TryCheckPart(partAny, "Developer", developer, implementation, out errorMsg))
            return false;

          return true;
        }

        private static bool TryCheckPart(string partAny, string name, string value, string previous, out string errorMsg) {
          errorMsg = null;
          if (string.IsNullOrWhiteSpace(value)) {
            errorMsg = name + " can not be null or empty";
            return false;
          }

          if (value.Length > 1) {
            if (value.Contains(partAny)) {
              errorMsg = name + " value can not contain '" + partAny + "'";
              return false;
            }

            if (value.Contains(CHAR_SEPARATOR)) {
              errorMsg = string.Format("{0} value can not contain '{1}'", name, CHAR_SEPARATOR);
              return false;
            }

            if (!s_partPattern.IsMatch(value)) {
              errorMsg = name + " value must be alphanumeric";
              return false;
            }
          }

          if (value.Length == 1 && value != partAny) {
            errorMsg = name + " can not be a single character";
            return false;
          }

          if (previous == partAny && value != partAny) {
            errorMsg = name + " value can not be more stringent than previous filter";
            return false;
          }
          return true;
        }

        private static bool TryGetParts(string taxon, out string[] parts, out string errorMsg) {
          parts = null;
          errorMsg = null;

          if (string.IsNullOrWhiteSpace(taxon)) {
            errorMsg = "Null or empty taxon";
            return false;
          }
          taxon = taxon.Trim();

          parts = new[] { STR_WILDCARD, STR_WILDCARD, STR_WILDCARD };
          var split = taxon.Split(CHAR_SEPARATOR);
          if (split.Length > 3) {
            errorMsg = "Taxonomy can only have 3 parts";
            return false;
          }

          var ix = 2;
          foreach (var part in split.Reverse()) {
            if (STR_WILDCARD != part && !s_partPattern.IsMatch(part)) {
              errorMsg = part + " value must be alphanumeric";
              return false;
            }
            parts[ix--] = part;
          }

          return true;
        }

        /// <summary>Determines the ordering of the specified <see cref="RegistrySpec.SpecTaxonomy"/> in relation to this instance.</summary>
        /// <param name="other">The object to compare.</param>
        /// <returns>
        /// Returns a signed number indicating the relative values of this instance and the <paramref name="other" /> Taxon.
        /// </returns>
        /// <exception cref="System.ArgumentException">
        /// Thrown when the comparable instance is not compatible with the current object.
        /// </exception>
        protected override int CompareParts(string left, string right) {
          return string.Compare(left, right,
            StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Determines whether the specified <see cref="RegistrySpec.SpecTaxonomy"/> is equal to this instance.
        /// </summary>
        /// <returns>
        /// <c>true</c> if the specified <see cref="RegistrySpec.SpecTaxonomy"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        /// <param name="other">The other <see cref="RegistrySpec.SpecTaxonomy"/> to compare to this instance.</param>
        public override bool Equals(RegistryProperty<string> other) {
          if (null == other)
            return false;
          return Id.Equals(other.Id, StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode() => StringComparer.InvariantCultureIgnoreCase.GetHashCode(Id);

        public Uri ToUri() {
          var builder = Family + "/";
          if (Implementation != STR_WILDCARD) {
            builder = Implementation + "/" + builder;
            if (Developer != STR_WILDCARD)
              builder = Developer + "/" + builder;
          }
          return new Uri(builder, UriKind.Relative);
        }
        #endregion

        #region Operators
        /// <summary>
        /// Performs an explicit conversion from a <see cref="string"/> to a <see cref="RegistrySpec.SpecTaxonomy"/>.
        /// </summary>
        /// <param name="taxon">The <see cref="string"/> to convert.</param>
        /// <returns>The <see cref="RegistrySpec.SpecTaxonomy"/> representation of the <see cref="string"/>.</returns>
        /// <exception cref="RegistryException">When the conversion doesn't produce a valid
        /// <see cref="RegistrySpec.SpecTaxonomy"/>.</exception>
        public static explicit operator SpecTaxonomy(string taxon) {
          if (string.IsNullOrWhiteSpace(taxon))
            return Any;

          string[] parts;
          string errorMsg;
          if(TryGetParts(taxon, out parts, out errorMsg))
            return new SpecTaxonomy(parts[0], parts[1], parts[2]);
          throw new RegistryException(errorMsg);
        }
        #endregion

        #region Helpers
        public void EnsureSpecific() {
          if (Developer == m_partAny)
            throw new Exception("Developer must be specific");
          if (Implementation == m_partAny)
            throw new Exception("Implementation must be specific");
          if (Family == m_partAny)
            throw new Exception("Family must be specific");
        }
        #endregion
      }
      #endregion

    #region Constructors

    #region IReflectionManaged
    /// <summary>
    /// Gets the <see cref="SpecTaxonomy"/> instance associated with this registry item.
    /// </summary>
    public SpecTaxonomy Taxon { get; private set; } = SpecTaxonomy.Any;
    #endregion


    [DataConstructor]
    protected RegistrySpec() {
    }

    public RegistrySpec(SpecTaxonomy taxonomy)
      : this() {
      if (null == taxonomy)
        throw new ArgumentNullException("taxonomy");

      Taxon = taxonomy;
    }

    public RegistrySpec(string taxonomy) : this((SpecTaxonomy)taxonomy) { }
    #endregion

    #region Operators
    /// <summary>
    /// Test two <see cref="RegistrySpec"/>s for inequality.
    /// </summary>
    /// <param name="left">An object instance.</param>
    /// <param name="right">An object instance.</param>
    /// <returns>True if the two objects are not equal; otherwise False.</returns>
    public static bool operator !=(RegistrySpec left, RegistrySpec right) {
      return !(left == right);
    }

    /// <summary>
    /// Test two <see cref="RegistrySpec"/>s for equality.
    /// </summary>
    /// <param name="left">An object instance.</param>
    /// <param name="right">An object instance.</param>
    /// <returns>True if the two objects are equal; otherwise False.</returns>
    public static bool operator ==(RegistrySpec left, RegistrySpec right) {
      if (ReferenceEquals(left, null))
        return ReferenceEquals(right, null);
      return left.Equals(right);
    }

    /// <summary>
    /// Returns true if the left <see cref="RegistrySpec"/> is more 'Specific'
    /// than the right <see cref="RegistrySpec"/>; otherwise false.
    /// </summary>
    /// <param name="left">An object instance.</param>
    /// <param name="right">An object instance.</param>
    /// <returns>True if the left object is more 'Specific' then the right object; otherwise False.</returns>
    public static bool operator >(RegistrySpec left, RegistrySpec right) {
      if (null == right)
        return null != left;
      return null != left && left.Taxon > right.Taxon;
    }

    /// <summary>
    /// Returns true if the left <see cref="RegistrySpec"/> is more 'General'
    /// than the right <see cref="RegistrySpec"/>; otherwise false.
    /// </summary>
    /// <param name="left">An object instance.</param>
    /// <param name="right">An object instance.</param>
    /// <returns>True if the left object is more 'General' then the right object; otherwise False.</returns>
    public static bool operator <(RegistrySpec left, RegistrySpec right) {
      if (null == left)
        return null != right;
      return null != right && left.Taxon < right.Taxon;
    }

    /// <summary>
    /// Returns true if the left <see cref="RegistrySpec"/> is either 'Specific' or 'Equal'
    /// to the right <see cref="RegistrySpec"/>; otherwise false.
    /// </summary>
    /// <param name="left">An object instance.</param>
    /// <param name="right">An object instance.</param>
    /// <returns>True if the left object is not 'General' then the right object; otherwise False.</returns>
    public static bool operator >=(RegistrySpec left, RegistrySpec right) {
      if (null == right) return true;
      return null != left && left.Taxon >= right.Taxon;
    }

    /// <summary>
    /// Returns true if the left <see cref="RegistrySpec"/> is either 'General' or 'Equal'
    /// to the right <see cref="RegistrySpec"/>; otherwise false.
    /// </summary>
    /// <param name="left">An object instance.</param>
    /// <param name="right">An object instance.</param>
    /// <returns>True if the left object is not 'Specific' then the right object; otherwise False.</returns>
    public static bool operator <=(RegistrySpec left, RegistrySpec right) {
      if (null == left) return true;
      return null != right && left.Taxon <= right.Taxon;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Determines if this <see cref="RegistrySpec">filter</see> matches.
    /// </summary>
    /// <param name="other">Other filter</param>
    /// <returns>True if the <see cref="RegistrySpec"/>s match; otherwise false.</returns>
    public virtual bool Matches(RegistrySpec other) {
      if (null == other)
        return false;
      return Taxon.Matches(other.Taxon);
    }

    /// <summary>Determines the ordering of the specified <see cref="RegistrySpec"/> in relation to this instance.</summary>
    /// <param name="other">The object to compare.</param>
    /// <returns>
    /// Returns a signed number indicating the relative values of this instance and the <paramref name="other" /> parameter.
    /// </returns>
    /// <exception cref="System.ArgumentException">
    /// Thrown when the comparable instance is not compatible with the current object.
    /// </exception>
    public int CompareTo(RegistrySpec other) {
      // a non-general, non matching left side instance is always greater
      if (null == other)
        return 1;
      return Taxon.CompareTo(other.Taxon);
    }

    /// <summary>
    /// Determines the ordering of the specified <see cref="RegistrySpec"/> in relation to this instance.
    /// </summary>
    /// <param name="obj">The object to compare.</param>
    /// <returns>
    /// Returns a signed number indicating the relative values of this instance and the <paramref name="obj" /> parameter.
    /// </returns>
    /// <exception cref="System.ArgumentException">
    /// Thrown when the comparable instance is not compatible with the current object.
    /// </exception>
    public int CompareTo(object obj) {
      return CompareTo(obj as RegistrySpec);
    }

    /// <summary>
    /// Determines whether the specified <see cref="RegistrySpec">taxonomy</see> is equal to this instance.
    /// </summary>
    /// <returns>
    /// true if the specified <see cref="RegistrySpec">taxonomy</see> is equal to this instance; otherwise false.
    /// </returns>
    /// <param name="other">The <see cref="RegistrySpec">taxonomy</see> to compare with the current <see cref="RegistrySpec"/>.</param>
    public virtual bool Equals(RegistrySpec other) {
      if (null == other)
        return false;
      return Taxon.Equals(other.Taxon);
    }

    /// <summary>
    /// Determines whether the specified <see cref="object"/> is equal.
    /// </summary>
    /// <returns>
    /// true if the specified <see cref="object"/> is equal to the current <see cref="RegistrySpec">property</see>;
    /// otherwise, false.
    /// </returns>
    /// <param name="obj">The <see cref="object"/> to compare to the current <see cref="RegistrySpec">property</see>.</param>
    public override bool Equals(object obj) {
      return Equals(obj as RegistrySpec);
    }

    /// <summary>
    /// Serves as a hash function for the current <see cref="RegistrySpec">property</see>.
    /// </summary>
    /// <returns>
    /// A hash code for the current <see cref="RegistrySpec">property</see>.
    /// </returns>
    public override int GetHashCode() {
      return Taxon.GetHashCode();
    }

    /// <summary>
    /// Provides the text representation of this registry taxonomy.
    /// </summary>
    /// <returns>
    /// A text representation of this instance.
    /// </returns>
    public override string ToString() {
      return Taxon.Id;
    }
    #endregion

    #region Function
    /// <summary>
    /// Converts the string representation of a taxon to its <see cref="RegistrySpec.SpecTaxonomy"/>
    ///  equivalent. A return value indicates whether the conversion succeeded or failed.
    /// </summary>
    /// <param name="spec">A string containing a taxon to convert.</param>
    /// <param name="taxonomy">
    /// When this method returns, contains the <see cref="RegistrySpec.SpecTaxonomy"/> equivalent
    /// of the taxon contained in value, if the conversion succeeded, or <b>null</b> if the
    /// conversion failed. The conversion fails if the taxon parameter is <b>null</b>, is not
    /// <see cref="RegistrySpec.SpecTaxonomy.TryParse(string,out RegistrySpec.SpecTaxonomy)"/> in a valid format.
    /// This parameter is passed uninitialized.
    /// </param>
    /// <returns><b>true</b> if value was converted successfully; otherwise, <b>false</b>.</returns>
    protected static bool TryParse(string spec, out SpecTaxonomy taxonomy) {
      return SpecTaxonomy.TryParse(spec, out taxonomy);
    }
    #endregion

    #region Interface: ISerializable
    public virtual void Read(IReader reader) {
      Taxon = (SpecTaxonomy)reader.ReadString("id");
    }

    public virtual void Write(IWriter writer) {
      writer.WriteString("id", Taxon.Id);
    }
    #endregion
  }
}
