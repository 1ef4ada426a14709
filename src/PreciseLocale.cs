/*
 * Static front for locale queries. Every public getter forwards to a lazily created
 * PlatformBridge, and the only bridge created here is EditorBridge, which answers each query with
 * a fixed string.
 */
using UnityEngine;

public class PreciseLocale
{
  private static PlatformBridge _platform;

  /// <summary>
  /// The bridge is created on first access and cached in _platform, so all later calls reuse that
  /// one instance.
  /// </summary>
  private static PlatformBridge platform
  {
    get
    {
      if (PreciseLocale._platform == null)
      {
        PreciseLocale._platform = new PreciseLocale.EditorBridge();
      }
      return PreciseLocale._platform;
    }
  }

  public static string GetRegion()
  {
    return PreciseLocale.platform.GetRegion();
  }

  public static string GetLanguageID()
  {
    return PreciseLocale.platform.GetLanguageID();
  }

  public static string GetLanguage()
  {
    return PreciseLocale.platform.GetLanguage();
  }

  public static string GetCurrencyCode()
  {
    return PreciseLocale.platform.GetCurrencyCode();
  }

  public static string GetCurrencySymbol()
  {
    return PreciseLocale.platform.GetCurrencySymbol();
  }

  private interface PlatformBridge
  {
    string GetRegion();

    string GetLanguage();

    string GetLanguageID();

    string GetCurrencyCode();

    string GetCurrencySymbol();
  }

  /// <summary>
  /// Returns constant strings instead of reading device settings, so every run gives the same
  /// results.
  /// </summary>
  private class EditorBridge : PlatformBridge
  {
    public string GetRegion()
    {
      return "CN";
    }

    public string GetLanguage()
    {
      return "zh";
    }

    public string GetLanguageID()
    {
      return "en_US";
    }

    public string GetCurrencyCode()
    {
      return "rmb";
    }

    public string GetCurrencySymbol()
    {
      return "";
    }
  }

  private class PreciseLocaleAndroid
  {
  }
}
