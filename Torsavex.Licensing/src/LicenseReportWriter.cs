/*
 * Builds the licences part of a JSON report from the records of a license cache and attaches it to
 * this section's Target. Refresh gets the ILicenseCache service from LicenseServices.Current and
 * stores it. It then fills a new list through GenerateLicences, which writes one JSON object per
 * cache record with GenerateLicence. Each object holds the licence's identity, dates, assemblies,
 * licensee, product, restrictions, features and fields. When the options ask for it, the session's
 * usage records are added through WriteAttributes. Each restriction, feature and field is written
 * between BeginTracking and EndTracking calls on its CachedLicenseFactory listeners.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Torsavex.Licensing;

internal sealed class LicenseReportWriter : ReportSection
{

    #region constructors

    /// <summary>
    /// The options are kept for GenerateLicence and WriteAttributes, which read
    /// CollectFeaturesAccess, CollectFieldsAccess and CollectMembers on every licence they write.
    /// </summary>
    public LicenseReportWriter(JsonObject target, LicenseReportOptions options)
    : base(target)
    {
        _options = options;
    }

    #endregion constructors

    #region overriden members

    /// <summary>
    /// When no ILicenseCache service is available, this returns before touching Target, so the
    /// report has no licences property at all rather than an empty list.
    /// </summary>
    public override void Refresh()
    {
        List<JsonObject> proformas = null;
        var cache = (ILicenseCache)Torsavex.Licensing.LicenseServices.Current.GetService(typeof(ILicenseCache));
        if (cache==null)
        {
            return;
        }

        // This must be set before GenerateLicences runs, because that method enumerates
        // _cache.Records.
        _cache = cache;
        
        proformas = new List<JsonObject>();
        GenerateLicences(proformas);
        Target.AddProperty(Configuration.LicencesCategory, proformas);
    }

    #endregion overriden members

    #region utils

    /// <summary>
    /// Each record is written inside its own try block. When one record throws, the exception goes
    /// to RecordException, that record's object is dropped, and the loop carries on with the next
    /// record. A record whose License is null returns early without throwing, so an empty object is
    /// still added for it.
    /// </summary>
    private void GenerateLicences(List<JsonObject> proformas)
    {
        foreach (var session in _cache.Records)
        {
            var proforma = new JsonObject();
            try
            {
                GenerateLicence(proforma, session);
                proformas.Add(proforma);
            }
            catch (Exception ex)
            {
                RecordException(ex);
            }
        }
    }

    /// <summary>
    /// Scalar values go in first, then nested objects and lists. Each nested part is written only
    /// when its source is present: assemblies, restrictions, features and fields also need at least
    /// one entry. An exception anywhere in this method propagates to GenerateLicences.
    /// </summary>
    private void GenerateLicence(JsonObject proforma, LicenseSession session)
    {
        var licence = session.License;
        if (licence == null)
        {
            return;
        }
        var assemblies = licence.Assemblies;
        proforma.AddIfNotEmpty(Configuration.IdentityAttribute, licence.Id);
        proforma.AddIfNotEmpty(Configuration.LicencingTypeAttribute, licence.Type);
        proforma.AddIfNotNull(Configuration.IssueDateAttribute, licence.IssueDate);
        proforma.AddIfNotNull(Configuration.ExpireDateAttribute, licence.ExpireDate);
        // With a null or empty assembly list, the assemblies property is left out entirely.
        if (assemblies != null && assemblies.Count != 0)
        {
            var items = new JsonArray();
            foreach(var assemblyName in assemblies)
            {
                items.Add(assemblyName);
            }
            proforma.AddProperty(Configuration.AssembliesAttribute, items);
        }
        var licensee = licence.Licensee;
        if (licensee != null)
        {
            // The licensee object is attached whenever Licensee is non-null. If all four of its
            // values are null, the report still carries this object with no properties in it.
            var reportInfo = new JsonObject();
            reportInfo.AddIfNotNull(Configuration.IdentityAttribute, licensee.Id);
            reportInfo.AddIfNotNull(Configuration.NameAttribute, licensee.Name);
            reportInfo.AddIfNotNull(Configuration.CompanyAttribute, licensee.Company);
            reportInfo.AddIfNotNull(Configuration.ContactInformationAttribute, licensee.ContactInfo);
            proforma.AddProperty(Configuration.ReportInformationAttribute, reportInfo);
        }
        var product = licence.Product;
        if (product != null)
        {
            var productInf = new JsonObject();
            productInf.AddIfNotNull(Configuration.IdentityAttribute, product.Id);
            productInf.AddIfNotNull(Configuration.NameAttribute, product.Name);
            productInf.AddIfNotNull(Configuration.VersionAttribute, product.Version);
            proforma.AddProperty(Configuration.ProductInformationAttribute, productInf);
        }
        var restrictions = licence.Restrictions;
        if (restrictions.Count != 0)
        {
            var restrictionList = new List<JsonObject>();
            foreach (var restr in restrictions)
            {
                var restrictionInfo = new JsonObject();
                // Tracking is started before the restriction's properties are read. EndTracking
                // sits in a finally block, so every BeginTracking is matched by an end even when
                // writing throws.
                BeginTracking(restr.Listeners);
                try
                {
                    restrictionInfo.AddIfNotNull(Configuration.IdentityAttribute, restr.Id);
                    restrictionInfo.AddProperty(Configuration.NameAttribute, restr.Name);
                    restrictionInfo.AddIfNotNull(Configuration.ExpireDateAttribute, restr.ExpireDate);
                    // Restrictions are gated by the same CollectFeaturesAccess flag as features;
                    // only fields use CollectFieldsAccess.
                    if (_options.CollectFeaturesAccess)
                    {
                        // The usage records are looked up in session.Restrictions by the
                        // restriction's name, which becomes the scope in WriteAttributes.
                        WriteAttributes(restrictionInfo, restr.Name, session.Restrictions);
                    }
                }
                finally
                {
                    EndTracking(restr.Listeners);
                }
                restrictionList.Add(restrictionInfo);
            }
            if (restrictionList.Count != 0)
            {
                proforma.AddProperty(Configuration.RestrictionsAttribute, restrictionList);
            }
        }
        var features = licence.Features;
        if (features != null && features.Count != 0)
        {
            var featureList = new List<JsonObject>();
            foreach (var feature in features)
            {
                var featureInfo = new JsonObject();
                BeginTracking(feature.Listeners);
                try
                {
                    featureInfo.AddIfNotNull(Configuration.IdentityAttribute, feature.Id);
                    featureInfo.AddProperty(Configuration.NameAttribute, feature.Name);
                    featureInfo.AddIfNotNull(Configuration.ExpireDateAttribute, feature.ExpireDate);
                    if (_options.CollectFeaturesAccess)
                    {
                        WriteAttributes(featureInfo, feature.Name, session.Features);
                    }
                }
                finally
                {
                    EndTracking(feature.Listeners);
                }
                featureList.Add(featureInfo);
            }
            if (featureList.Count != 0)
            {
                proforma.AddProperty(Configuration.FeaturesAttribute, featureList);
            }
        }
        var fields = licence.Fields;
        if (fields != null && fields.Count != 0)
        {
            var fieldList = new List<JsonNode>();
            foreach (Field field in fields)
            {
                var fieldInfo = new JsonObject();
                BeginTracking(field.Listeners);
                try
                {
                    fieldInfo.AddIfNotNull(Configuration.IdentityAttribute, field.Id);
                    fieldInfo.AddProperty(Configuration.NameAttribute, field.Name);
                    // The raw field value is not written; it is passed through
                    // Utilities.TruncateTrimmed with a limit of 12 first.
                    fieldInfo.AddProperty(Configuration.ValueAttribute, Utilities.TruncateTrimmed(field.Value, 12));
                    if (_options.CollectFieldsAccess)
                    {
                        WriteAttributes(fieldInfo, field.Name, session.Fields);
                    }
                }
                finally
                {
                    EndTracking(field.Listeners);
                }
                fieldList.Add(fieldInfo);
            }
            if (fieldList.Count != 0)
            {
                proforma.AddProperty(Configuration.FieldsAttribute, fieldList);
            }
        }
        return;
    }

    /// <summary>
    /// A record is kept only when its key's Scope equals name. When CollectMembers has entries, the
    /// key's Member must also appear in that list. For example, with name "Export" and members
    /// ["Run"], the key Export/Open is skipped and Export/Run is written. If nothing matches, no
    /// attributes property is added.
    /// </summary>
    private void WriteAttributes(JsonObject output, string name, IDictionary<UsageKey, UsageRecord> attributes)
    {

        int count = attributes.Count;

        if (count == 0)
        {
            return;
        }
        // The members are copied into a fresh list on every call. A null or empty CollectMembers
        // therefore leaves the list empty, which turns off member filtering.
        var members = new List<string>();
        if (_options.CollectMembers != null)
        {
            members.AddRange(_options.CollectMembers);
        }
        var attributeList = new List<JsonObject>();
        foreach (var entry in attributes)
        {
            var key = entry.Key;
            if (key.Scope == name)
            {
                if (members.Count != 0)
                {
                    if (!members.Contains(key.Member))
                    {
                        continue;
                    }
                }
                var value = entry.Value;
                var attribute = new JsonObject();
                WriteAttribute(attribute, value);
                attributeList.Add(attribute);
            }
        }
        if (attributeList.Count != 0)
        {
            output.AddProperty(Configuration.AttributesAttribute, attributeList);
        }
    }

    /// <summary>
    /// Category, Created and Count are always added. LastUsed and ActiveSpan go through
    /// AddIfNotNull instead.
    /// </summary>
    private void WriteAttribute(JsonObject attribute, UsageRecord value)
    {
        attribute.AddProperty(Configuration.CategoryAttribute, value.Category);
        attribute.AddProperty(Configuration.CreatedAttribute, value.Created);
        attribute.AddIfNotNull(Configuration.LastUsedAttribute, value.LastUsed);
        attribute.AddIfNotNull(Configuration.ActiveSpanAttribute, value.ActiveSpan);
        attribute.AddProperty(Configuration.CountAttribute, value.Count);
    }

    /// <summary>
    /// Only listeners that are CachedLicenseFactory instances are started; every other listener is
    /// passed over. EndTracking applies the same test, so the same set of listeners is ended.
    /// </summary>
    private void BeginTracking(IEnumerable<IObjectListener> listeners)
    {
        foreach (var listener in listeners)
        {
            if (!(listener is CachedLicenseFactory))
            {
                continue;
            }
            ((CachedLicenseFactory)listener).BeginTracking();
        }
    }

    private void EndTracking(IEnumerable<IObjectListener > listeners)
    {
        foreach (var listener in listeners)
        {
            if (!(listener is CachedLicenseFactory))
            {
                continue;
            }
            ((CachedLicenseFactory)listener).EndTracking();
        }
    }

    #endregion utils

    LicenseReportOptions _options;

    /// <summary>
    /// This is null until Refresh finds a cache service, and GenerateLicences is called only after
    /// it has been assigned.
    /// </summary>
    ILicenseCache _cache;

}
