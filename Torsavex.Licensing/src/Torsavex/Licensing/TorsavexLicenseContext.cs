/*
 * Caches license keys per licensed type along with the UTC time each was saved, and resolves
 * services from the current LicenseServices before trying an optional fallback context. A stored
 * key is served only while its save time plus Settings.RefreshTime is still ahead of UtcNow.
 * IsContextValid makes that check, and both key methods call it while holding syncRoot, which also
 * guards both dictionaries.
 */
using System;
using System.Collections.Generic;

namespace Torsavex.Licensing
{
  public abstract class TorsavexLicenseContext : ILicenseContext, ILicenseServiceProvider
  {
    /// <summary>
    /// SaveLicenseKey writes keys and their save times together under the same type, so every
    /// stored key has a timestamp.
    /// </summary>
    private Dictionary<Type, string> licenseKeys;
    private Dictionary<Type, DateTime> keyTimestamps;
    private ContextSettings settings;
    private object syncRoot;
    private ILicenseContext fallbackContext;

    public abstract string ContextName { get; }

    public ILicenseContext FallbackContext
    {
      get => fallbackContext;
      set => fallbackContext = value;
    }

    public ContextSettings Settings
    {
      get => settings;
      set => settings = value;
    }

    public TorsavexLicenseContext()
    {
      syncRoot = new object();
      licenseKeys = new Dictionary<Type, string>();
      settings = new ContextSettings();
      keyTimestamps = new Dictionary<Type, DateTime>();
    }

    /// <summary>
    /// Returns null both when nothing is stored and when the stored key has expired, and expired
    /// entries stay in the dictionary. Example: a key saved at time T with a 30-minute RefreshTime
    /// is returned until T plus 30 minutes, then null.
    /// </summary>
    public virtual string LoadLicenseKey(Type type)
    {
      if (type == null) throw new ArgumentNullException(nameof(type));
      lock (syncRoot)
      {
        if (IsContextValid(type))
        {
          if (licenseKeys.TryGetValue(type, out var value)) return value;
        }
      }

      return null;
    }

    /// <summary>
    /// Writes only when no fresh key exists: while the current entry is still valid, the call
    /// returns without replacing the key or its timestamp. With the base IsContextValid and no
    /// Settings or RefreshTime, every call overwrites.
    /// </summary>
    public virtual void SaveLicenseKey(Type type, string key)
    {
      if (type == null) throw new ArgumentNullException(nameof(type));
      lock (syncRoot)
      {
        if (IsContextValid(type)) return;
        licenseKeys[type] = key;
        keyTimestamps[type] = DateTime.UtcNow;
      }
    }

    /// <summary>
    /// Gets the service object of the specified type.
    /// </summary>
    /// <param name="serviceType">An object that specifies the type of service object to get.</param>
    public virtual object GetService(Type serviceType)
    {
      // The current LicenseServices is asked first. The fallback is consulted only when that
      // returns null, and a null fallback gives null.
      var service = LicenseServices.Current.GetService(serviceType);
      if (service == null)
      {
        var fallbackContext = FallbackContext;
        if (fallbackContext != null) return fallbackContext.GetService(serviceType);
        return null;
      }

      return service;
    }
    /// <summary>
    /// Checks if the cached key can still be used in respect to the licensed type.
    /// </summary>
    protected virtual bool IsContextValid(Type type)
    {
      // A missing Settings, a null RefreshTime or a type never saved all count as invalid, so
      // without a refresh time no cached key is ever served. keyTimestamps is read here without
      // locking, and both callers in this class call this inside syncRoot.
      var settings = Settings;
      if (settings != null)
      {
        var refreshTime = settings.RefreshTime;
        if (refreshTime.HasValue && keyTimestamps.TryGetValue(type, out var dateTime))
          // ReSharper disable once PossibleInvalidOperationException
          return dateTime.Add(refreshTime.Value) > DateTime.UtcNow;
      }

      return false;
    }
  }
}
