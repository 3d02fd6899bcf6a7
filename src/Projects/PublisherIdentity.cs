using Rhino.Runtime.Code.Serialization;
using Rhino.Runtime.Code.Storage;
using System;

namespace Rhino.Runtime.Code.Projects
{
  /// <summary>
  /// Represents a Project Publisher Identity.
  /// </summary>
  public sealed class PublisherIdentity : IEquatable<PublisherIdentity>, ISerializable
  {
    /// <summary>
    /// Gets a <see cref="PublisherIdentity"/> representing no identity.
    /// </summary>
    public static PublisherIdentity Empty { get; } = new PublisherIdentity();

    /// <summary>
    /// Check if the publisher's email is empty or null.
    /// </summary>
    public bool HasEmail => !string.IsNullOrWhiteSpace(Email);

    /// <summary>
    /// Check if the publisher's name is empty or null.
    /// </summary>
    public bool HasName => !string.IsNullOrWhiteSpace(Name);

    /// <summary>
    /// Check if the publisher's company is empty or null.
    /// </summary>
    public bool HasCompany => !string.IsNullOrWhiteSpace(Company);

    /// <summary>
    /// Check if the publisher's phone is empty or null.
    /// </summary>
    public bool HasPhone => !string.IsNullOrWhiteSpace(Phone);

    /// <summary>
    /// Check if the publisher's address is empty or null.
    /// </summary>
    public bool HasAddress => !string.IsNullOrWhiteSpace(Address);

    /// <summary>
    /// Check if the publisher's country is empty or null.
    /// </summary>
    public bool HasCountry => !string.IsNullOrWhiteSpace(Country);

    /// <summary>
    /// Check if the publisher's url is empty or null.
    /// </summary>
    public bool HasUrl => !Url.Equals(StorageExtensions.EmptyUri);

    /// <summary>
    /// Gets whether or not the identity represents an identifiable
    /// Publisher, i.e. has a contact email.
    /// </summary>
    public bool IsValid => HasEmail;

    /// <summary>
    /// Gets the User's contact email.
    /// </summary>
    public string Email { get; private set; } = string.Empty;

    /// <summary>
    /// Gets the User's name.
    /// </summary>
    public string Name { get; private set; } = string.Empty;

    /// <summary>
    /// Gets the User's company.
    /// </summary>
    public string Company { get; private set; } = string.Empty;

    /// <summary>
    /// Gets the User's phone.
    /// </summary>
    public string Phone { get; private set; } = string.Empty;

    /// <summary>
    /// Gets the User's address
    /// </summary>
    public string Address { get; private set; } = string.Empty;

    /// <summary>
    /// Gets the User's country.
    /// </summary>
    public string Country { get; private set; } = string.Empty;

    /// <summary>
    /// Gets the User's registered URL.
    /// </summary>
    public Uri Url { get; private set; } = StorageExtensions.EmptyUri;

    /// <summary>
    /// Initializes a new instance of a <see cref="PublisherIdentity"/>.
    /// </summary>
    [DataConstructor]
    private PublisherIdentity()
    {
    }

    /// <summary>
    /// Initializes a new instance of a <see cref="PublisherIdentity"/> with the given settings.
    /// </summary>
    /// <param name="email">The publisher's contact email.</param>
    /// <param name="name">The publisher's name</param>
    /// <param name="company">The publisher's company.</param>
    /// <param name="phone">The publisher's phone.</param>
    /// <param name="address">The publisher's address.</param>
    /// <param name="country">The publisher's country.</param>
    /// <param name="url">The publisher's url.</param>
    public PublisherIdentity(string email, string name = default, string company = default, string phone = default, string address = default, string country = default, Uri url = default)
    {
      Email = email;
      Name = name ?? string.Empty;
      Company = company ?? string.Empty;
      Phone = phone ?? string.Empty;
      Address = address ?? string.Empty;
      Country = country ?? string.Empty;
      Url = url ?? StorageExtensions.EmptyUri;
    }

    /// <summary>
    /// Initializes a new instance of a <see cref="PublisherIdentity"/> by copying another publisher identity.
    /// </summary>
    /// <param name="identity"></param>
    public PublisherIdentity(PublisherIdentity identity)
    {
      Email = identity.Email;
      Name = identity.Name;
      Company = identity.Company;
      Phone = identity.Phone;
      Address = identity.Address;
      Country = identity.Country;
      Url = identity.Url;
    }

    /// <inheritdoc/>
    public static bool operator !=(PublisherIdentity left, PublisherIdentity right) => !(left == right);

    /// <inheritdoc/>
    public static bool operator ==(PublisherIdentity left, PublisherIdentity right)
    {
      if (left is null)
        return right is null;
      return left.Equals(right);
    }

    /// <inheritdoc/>
    public bool Equals(PublisherIdentity other)
    {
      if (other is null)
        return false;
      return Email.Equals(other.Email, StringComparison.InvariantCultureIgnoreCase)
        && Name.Equals(other.Name, StringComparison.InvariantCultureIgnoreCase)
        && Company.Equals(other.Company, StringComparison.InvariantCultureIgnoreCase)
        && Phone.Equals(other.Phone, StringComparison.InvariantCultureIgnoreCase)
        && Address.Equals(other.Address, StringComparison.InvariantCultureIgnoreCase)
        && Country.Equals(other.Country, StringComparison.InvariantCultureIgnoreCase)
        && Url.Equals(other.Url);
    }

    /// <inheritdoc/>
    public override bool Equals(object obj) => Equals(obj as PublisherIdentity);

    /// <inheritdoc/>
    public override int GetHashCode()
    {
      return StringComparer.InvariantCultureIgnoreCase.GetHashCode(Email);
    }

    /// <inheritdoc cref="ISerializable.Read(IReader)"/>
    public void Read(IReader reader)
    {
      Email = reader.ReadString("email");
      if (reader.TryReadString("name", out var name))
        Name = name ?? string.Empty;
      if (reader.TryReadString("company", out var company))
        Company = company ?? string.Empty;
      if (reader.TryReadString("phone", out var phone))
        Phone = phone ?? string.Empty;
      if (reader.TryReadString("address", out var address))
        Address = address ?? string.Empty;
      if (reader.TryReadString("country", out var country))
        Country = country ?? string.Empty;
      if (reader.TryReadUri("url", out var url))
        Url = url ?? StorageExtensions.EmptyUri;
    }

    /// <inheritdoc cref="ISerializable.Write(IWriter)"/>
    public void Write(IWriter writer)
    {
      writer.WriteString("email", Email);
      if (!string.IsNullOrWhiteSpace(Name))
        writer.WriteString("name", Name);
      if (!string.IsNullOrWhiteSpace(Company))
        writer.WriteString("company", Company);
      if (!string.IsNullOrWhiteSpace(Phone))
        writer.WriteString("phone", Phone);
      if (!string.IsNullOrWhiteSpace(Address))
        writer.WriteString("address", Address);
      if (!string.IsNullOrWhiteSpace(Country))
        writer.WriteString("country", Country);
      if (Url != default && !Url.Equals(StorageExtensions.EmptyUri))
        writer.WriteUri("url", Url);
    }
  }
}
