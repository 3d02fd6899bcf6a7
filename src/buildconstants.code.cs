/*
 * Build-time constants for one release: version strings and numbers, build timestamp fields,
 * licensing flags and GUIDs, plus a registry path built from the major version.
 */
using System;

internal static class RhinoBuildConstants
{
  /// <summary>
  /// Computed on each access by interpolating MAJOR_VERSION, so with 8 the path ends in "\8.0";
  /// changing MAJOR_VERSION moves this path as well.
  /// </summary>
  public static string RegistryRoot => $"Software\\TelteRa\\Rhinoceros\\{MAJOR_VERSION}.0";
  public const string VERSION_STRING = "8.26.25349.19001";
  public const string MAJOR_MINOR_VERSION_STRING = "8.26";
  public const string MAJOR_VERSION_STRING = "8";
  public const int MAJOR_VERSION = 8;
  public const int MINOR_VERSION = 26;
  public const int YEAR = 2025;
  public const int MONTH = 12;
  public const int DAY_OF_MONTH = 15;
  public const int HOUR = 19;
  public const int MINUTE = 0;
  public const bool PRE_RELEASE = false;
  public const bool USE_COMMERCIAL_LICENSE = true;
  public static readonly Guid LICENSE_GUID_V7_COMMERCIAL = new Guid("59FF75C9-9C71-4EF8-A290-6B590F3FC63A");
  public static readonly Guid LICENSE_GUID_V8_COMMERCIAL = new Guid("868C63F5-3760-4A45-8600-5399CC57B47C");
  public static readonly Guid LICENSE_GUID_V6_WIP = new Guid("06BB1079-5A56-47A1-AD6D-0B45183D894B");
  /// <summary>
  /// Static readonly initializers run in textual order, so these aliases must stay below the GUIDs
  /// they copy, or they would read Guid.Empty.
  /// </summary>
  public static readonly Guid LICENSE_GUID_THIS_VERSION = LICENSE_GUID_V8_COMMERCIAL;
  public static readonly Guid LICENSE_GUID_PREV_VERSION = LICENSE_GUID_V7_COMMERCIAL;
  public const string GoogleAnalyticsRhinoTrackingID = "UA-000000-00";
}
