/// <summary>
/// Turns a license key string into a list of license objects and keeps the signature bytes and the
/// payload bytes that come before them. SetLicenseKey strips dashes and control characters and
/// picks Base32 or Ascii85 when no encoding was given. It then decodes the text, unmasks it with
/// its own leading MaskSize bytes and walks a bit stream of 4-bit section tags. Tags 1, 9 and 14
/// start a new license, and the other tags fill in the current one through the Read helpers, most
/// of which first read a small bit mask saying which optional values follow, in bit order. After
/// the sections, the byte-aligned signature is read, and the bytes between the mask and the
/// signature become Payload.
/// </summary>
internal sealed class LicenseManager : ILicenseStore {
    /// <summary>
    /// May be null; then fields and features are built with their own constructors and
    /// CreateSignatureProvider yields no provider.
    /// </summary>
    private Torsavex.Licensing.ILicenseFactory licenseFactory;

    /// <summary>
    /// When null at parse time, NormalizeLicenseText picks one from the key text and stores it
    /// here, so every later key is decoded the same way.
    /// </summary>
    private Torsavex.Licensing.IEncoding encoding;

    /// <summary>
    /// Set by a section 13 record and kept across parses; ReadSignatureProvider reuses it when the
    /// next algorithm name matches.
    /// </summary>
    private Torsavex.Licensing.ISignatureProvider signatureProvider;

    /// <summary>
    /// Replaced as a whole only after a parse succeeds, so a failed SetLicenseKey leaves the
    /// earlier list in place.
    /// </summary>
    private System.Collections.Generic.List<Torsavex.Licensing.ILicense> licenses;

    /// <summary>
    /// Unmasked bytes from just after the mask up to the byte where the signature's length prefix
    /// starts.
    /// </summary>
    private byte[] payload;

    /// <summary>
    /// Null until a key has been parsed; then holds the length-prefixed bytes read by
    /// ReadSignature.
    /// </summary>
    private byte[] signature;

    /// <summary>
    /// Number of leading decoded bytes used as the XOR mask and skipped before the sections; zero
    /// turns unmasking off.
    /// </summary>
    private int maskSize;

    public Torsavex.Licensing.ISignatureProvider SignatureProvider => signatureProvider;

    public byte[] Signature => signature;

    public byte[] Payload => payload;

    public byte[] SignatureValue => signature;

    /// <summary>
    /// False before any parse and also when a key carries a zero-length signature.
    /// </summary>
    public bool HasSignature => signature != null && signature.Length != 0;

    public int MaskSize {
        get {
            return maskSize;
        }
        set {
            maskSize = value;
        }
    }

    /// <summary>
    /// Returns the current list instance; SetLicenseKey puts a new instance in place, so a list a
    /// caller already holds keeps the old contents.
    /// </summary>
    public System.Collections.Generic.IList<Torsavex.Licensing.ILicense> Licenses3 => licenses;

    System.Collections.Generic.IEnumerable<Torsavex.Licensing.ILicense> ILicenseStore.Licenses => Licenses3;

    /// <summary>
    /// Leaves the encoding null so it is detected from the first key parsed.
    /// </summary>
    public LicenseManager(Torsavex.Licensing.ILicenseFactory ilicenseFactory) : this(ilicenseFactory, (Torsavex.Licensing.IEncoding)null) {
    }

    public LicenseManager(Torsavex.Licensing.ILicenseFactory ilicenseFactory, Torsavex.Licensing.IEncoding iencoding) {
        MaskSize = Torsavex.Licensing.StringLicense.DefaultMaskSize;
        licenseFactory = ilicenseFactory;
        encoding = iencoding;
        licenses = new System.Collections.Generic.List<Torsavex.Licensing.ILicense>();
    }

    /// <summary>
    /// Parses into a fresh list and swaps it in only on success. Encoding, signature and payload
    /// are set along the way, so a parse that fails late can still have changed them.
    /// </summary>
    public void SetLicenseKey(string value) {
        if (value == null) {
            throw new System.ArgumentNullException(StringDecoder.DecodeString("", 59577));
        }
        System.Collections.Generic.List<Torsavex.Licensing.ILicense> list = new System.Collections.Generic.List<Torsavex.Licensing.ILicense>();
        try {
            ParseLicenseKey(glicenses: list, value: value);
            licenses = list;
        } catch (System.Exception ex) {
            if (ex is Torsavex.Licensing.TorsavexLicenseException) {
                throw;
            }
            // Any exception that is not a TorsavexLicenseException goes to the BadLicenseFormat
            // catalog entry together with the original exception, and whatever that returns is
            // thrown.
            throw LicenseFailureCatalog.BadLicenseFormat.ipxgxghijhjkujqcohoerboxusqdhv(ex);
        }
    }

    private void ParseLicenseKey(System.Collections.Generic.List<Torsavex.Licensing.ILicense> glicenses, string value) {
        // Normalization must run first because it also picks the encoding that ReadLicenses calls.
        string value2 = NormalizeLicenseText(value);
        ReadLicenses(glicenses, value2);
    }

    /// <summary>
    /// Removes '-' and control characters, so "AB-CD\n" becomes "ABCD". Base32 detection looks at
    /// the stripped text while Ascii85 detection looks at the raw text; if neither accepts it, the
    /// key is rejected as a bad format.
    /// </summary>
    private string NormalizeLicenseText(string haLicenseText) {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        for (int num = 0; num < haLicenseText.Length; num++) {
            char c = haLicenseText[num];
            if (c != '-' && !char.IsControl(c)) {
                stringBuilder.Append(c);
            }
        }
        string text = stringBuilder.ToString();
        if (encoding == null) {
            if (Torsavex.Licensing.Base32Encoding.CanDecode(text)) {
                encoding = new Torsavex.Licensing.Base32Encoding();
            } else if (Torsavex.Licensing.Ascii85Encoding.CanDecode(haLicenseText)) {
                encoding = new Torsavex.Licensing.Ascii85Encoding();
            } else {
                throw new Torsavex.Licensing.TorsavexLicenseException(Torsavex.Licensing.LicenseStatus.BadLicenseFormat);
            }
        }
        // If the encoding treats '-' as data, the original text is returned, control characters
        // included, because stripping dashes would change the decoded bytes.
        if (encoding.IsValidChar('-')) {
            return haLicenseText;
        }
        return text;
    }

    private void ReadLicenses(System.Collections.Generic.IList<Torsavex.Licensing.ILicense> glicenses, string haLicenseText) {
        byte[] array = encoding.Decode(haLicenseText);
        // At least one byte must follow the mask; with MaskSize 4, a key that decodes to 4 bytes
        // or fewer is rejected.
        if (array.Length <= MaskSize) {
            throw new Torsavex.Licensing.TorsavexLicenseException(Torsavex.Licensing.LicenseStatus.BadLicenseFormat);
        }
        if (MaskSize > 0) {
            // The first MaskSize bytes are copied into their own array and handed to XorBytes with
            // the range after them. With MaskSize 4 and 20 decoded bytes, bytes 0 to 3 are the
            // mask and the range is offset 4, count 16.
            byte[] mask = new byte[MaskSize];
            System.Array.Copy(array, mask, MaskSize);
            Utilities.XorBytes(array, mask, MaskSize, array.Length - MaskSize);
        }
        // The reader covers the whole array, mask included, so stream positions later match
        // indexes in the array.
        BitStreamReader reader = new BitStreamReader(new System.IO.MemoryStream(array));
        try {
            // Skips the mask so the first bit read is the first section tag.
            reader.ReadBytes(MaskSize);
            // Each section starts with a 4-bit tag, and tag 0 ends the list. A key whose first tag
            // is 0 yields no licenses but still has its signature read.
            int section = (int)reader.ReadBits(4);
            Torsavex.Licensing.StringLicense stringLicense = new Torsavex.Licensing.StringLicense(haLicenseText);
            // Pending starts true, so the license current after the first section is added even
            // when that section is not a header.
            bool pending = true;
            while (section != 0) {
                bool lastSection = false;
                switch (section) {
                    // Header tags start a fresh license and mark it to be added; the sections
                    // after it until the next header fill in that object.
                    case 1:
                        stringLicense = new Torsavex.Licensing.StringLicense(haLicenseText);
                        ReadHeader(stringLicense, reader);
                        pending = true;
                        break;
                    case 2:
                        ReadAssembly(stringLicense, reader);
                        break;
                    case 3:
                        ReadLicensee(stringLicense, reader);
                        break;
                    case 4:
                        ReadProduct(stringLicense, reader);
                        break;
                    case 5:
                        ReadComponent(stringLicense, reader);
                        break;
                    case 6:
                        ReadField(stringLicense, reader);
                        break;
                    case 7:
                        ReadFeature(stringLicense, reader);
                        break;
                    case 8:
                        ReadRestriction(stringLicense, reader);
                        break;
                    // A compact header starts a license and also ends the loop, so no further tag
                    // is read and the signature follows directly.
                    case 9:
                        stringLicense = new Torsavex.Licensing.StringLicense(haLicenseText);
                        ReadCompactHeader(stringLicense, reader);
                        pending = true;
                        lastSection = true;
                        break;
                    case 10:
                        ReadLicenseeExtended(stringLicense, reader);
                        break;
                    case 11:
                        ReadRestrictionV2(stringLicense, reader);
                        break;
                    case 12:
                        ReadAssemblyInfo(stringLicense, reader);
                        break;
                    case 13:
                        ReadSignatureProvider(stringLicense, reader);
                        break;
                    case 14:
                        stringLicense = new Torsavex.Licensing.StringLicense(haLicenseText);
                        ReadHeaderWithSupport(stringLicense, reader);
                        pending = true;
                        break;
                    default:
                        // Tags 0 to 14 are all handled above, so only tag 15 reaches this branch.
                        throw new Torsavex.Licensing.TorsavexLicenseException(Torsavex.Licensing.LicenseStatus.BadLicenseFormat);
                }
                // The license is added right after its header, and later sections keep filling in
                // the same object already in the list.
                if (pending) {
                    glicenses.Add(stringLicense);
                    pending = false;
                }
                if (lastSection) {
                    break;
                }
                section = (int)reader.ReadBits(4);
            }
            // ReadSignature returns the signature's byte position in the full array, so taking off
            // MaskSize gives the payload length. With MaskSize 4 and the prefix at byte 40,
            // Payload is the 36 bytes at offsets 4 to 39.
            int length = ReadSignature(stringLicense, reader) - MaskSize;
            payload = new byte[length];
            System.Array.Copy(array, MaskSize, payload, 0, length);
        } finally {
            if (reader != null) {
                ((System.IDisposable)reader).Dispose();
            }
        }
    }

    /// <summary>
    /// A 4-bit mask chooses, in order, Id, IssueDate, ExpireDate and Type; mask 0b1001 reads Id and
    /// then Type. Values whose bit is clear keep the StringLicense defaults.
    /// </summary>
    private void ReadHeader(Torsavex.Licensing.StringLicense license, BitStreamReader reader) {
        int num = (int)reader.ReadBits(4);
        if (HasFlag(num, 0)) {
            license.Id = reader.ReadString();
        }
        if (HasFlag(num, 1)) {
            license.IssueDate = new System.Nullable<System.DateTime>(reader.ReadFullDate());
        }
        if (HasFlag(num, 2)) {
            license.ExpireDate = new System.Nullable<System.DateTime>(reader.ReadFullDate());
        }
        if (HasFlag(num, 3)) {
            license.Type = reader.ReadString();
        }
    }

    /// <summary>
    /// Same layout as ReadHeader but with an 8-bit mask, where bit 4 adds SupportExpireDate; bits 5
    /// to 7 read nothing.
    /// </summary>
    private void ReadHeaderWithSupport(Torsavex.Licensing.StringLicense license, BitStreamReader reader) {
        int num = (int)reader.ReadBits(8);
        if (HasFlag(num, 0)) {
            license.Id = reader.ReadString();
        }
        if (HasFlag(num, 1)) {
            license.IssueDate = new System.Nullable<System.DateTime>(reader.ReadFullDate());
        }
        if (HasFlag(num, 2)) {
            license.ExpireDate = new System.Nullable<System.DateTime>(reader.ReadFullDate());
        }
        if (HasFlag(num, 3)) {
            license.Type = reader.ReadString();
        }
        if (HasFlag(num, 4)) {
            license.SupportExpireDate = new System.Nullable<System.DateTime>(reader.ReadFullDate());
        }
    }

    /// <summary>
    /// A smaller form: Id is an encoded unsigned integer turned into its decimal string, and
    /// ExpireDate uses the compact date form. Bit 2 adds a TrialRestriction holding only
    /// ExpireDays, and bit 3 reads Type.
    /// </summary>
    private void ReadCompactHeader(Torsavex.Licensing.StringLicense license, BitStreamReader reader) {
        int num = (int)reader.ReadBits(4);
        if (HasFlag(num, 0)) {
            license.Id = reader.ReadEncodedUInt32().ToString();
        }
        if (HasFlag(num, 1)) {
            license.ExpireDate = new System.Nullable<System.DateTime>(reader.ReadCompactDate());
        }
        Torsavex.Licensing.TrialRestriction trialRestriction = new Torsavex.Licensing.TrialRestriction();
        bool flag = HasFlag(num, 2);
        if (flag) {
            trialRestriction.ExpireDays = new System.Nullable<int>((int)reader.ReadEncodedUInt32());
        }
        if (flag) {
            license.Restrictions.Add(trialRestriction);
        }
        if (HasFlag(num, 3)) {
            license.Type = reader.ReadString();
        }
    }

    /// <summary>
    /// Reads four strings with no flag mask: name, version, user id and database, in that order.
    /// ConnectionString joins them into one entry, which is dropped if it comes out empty.
    /// </summary>
    private void ReadAssembly(Torsavex.Licensing.StringLicense license, BitStreamReader reader) {
        string name = reader.ReadString();
        string version = reader.ReadString();
        string text = new ConnectionString(name, version) {
            UserId = reader.ReadString(),
            Database = reader.ReadString()
        }.ToString();
        if (!string.IsNullOrEmpty(text)) {
            license.Assemblies.Add(text);
        }
    }

    /// <summary>
    /// The first string is always read and passed to the ConnectionString constructor; a 3-bit mask
    /// then adds Password, UserId and Database, in that order.
    /// </summary>
    private void ReadAssemblyInfo(Torsavex.Licensing.StringLicense license, BitStreamReader reader) {
        int num = (int)reader.ReadBits(3);
        ConnectionString connectionString = new ConnectionString(reader.ReadString());
        if (HasFlag(num, 0)) {
            connectionString.Password = reader.ReadString();
        }
        if (HasFlag(num, 1)) {
            connectionString.UserId = reader.ReadString();
        }
        if (HasFlag(num, 2)) {
            connectionString.Database = reader.ReadString();
        }
        string text = connectionString.ToString();
        if (!string.IsNullOrEmpty(text)) {
            license.Assemblies.Add(text);
        }
    }

    /// <summary>
    /// A 4-bit mask chooses Id, Name, ContactInfo and Company. The Licensee is replaced even when
    /// the mask is 0, leaving an empty Licensee object.
    /// </summary>
    private void ReadLicensee(Torsavex.Licensing.StringLicense license, BitStreamReader reader) {
        int num = (int)reader.ReadBits(4);
        Torsavex.Licensing.Licensee licensee = new Torsavex.Licensing.Licensee();
        if (HasFlag(num, 0)) {
            licensee.Id = reader.ReadString();
        }
        if (HasFlag(num, 1)) {
            licensee.Name = reader.ReadString();
        }
        if (HasFlag(num, 2)) {
            licensee.ContactInfo = reader.ReadString();
        }
        if (HasFlag(num, 3)) {
            licensee.Company = reader.ReadString();
        }
        license.Licensee = licensee;
    }

    /// <summary>
    /// Same as ReadLicensee with a 6-bit mask; bit 4 adds Url and bit 5 adds Data as
    /// length-prefixed bytes.
    /// </summary>
    private void ReadLicenseeExtended(Torsavex.Licensing.StringLicense license, BitStreamReader reader) {
        int num = (int)reader.ReadBits(6);
        Torsavex.Licensing.Licensee licensee = new Torsavex.Licensing.Licensee();
        if (HasFlag(num, 0)) {
            licensee.Id = reader.ReadString();
        }
        if (HasFlag(num, 1)) {
            licensee.Name = reader.ReadString();
        }
        if (HasFlag(num, 2)) {
            licensee.ContactInfo = reader.ReadString();
        }
        if (HasFlag(num, 3)) {
            licensee.Company = reader.ReadString();
        }
        if (HasFlag(num, 4)) {
            licensee.Url = reader.ReadString();
        }
        if (HasFlag(num, 5)) {
            licensee.Data = reader.ReadLengthPrefixedBytes();
        }
        license.Licensee = licensee;
    }

    private void ReadProduct(Torsavex.Licensing.StringLicense license, BitStreamReader reader) {
        int num = (int)reader.ReadBits(6);
        Torsavex.Licensing.Product product = new Torsavex.Licensing.Product();
        if (HasFlag(num, 0)) {
            product.Id = reader.ReadString();
        }
        if (HasFlag(num, 1)) {
            product.Name = reader.ReadString();
        }
        if (HasFlag(num, 2)) {
            product.Version = reader.ReadString();
        }
        if (HasFlag(num, 3)) {
            product.Copyright = reader.ReadString();
        }
        if (HasFlag(num, 4)) {
            product.Url = reader.ReadString();
        }
        if (HasFlag(num, 5)) {
            product.Description = reader.ReadString();
        }
        license.Product = product;
    }

    /// <summary>
    /// One string per section, so each component takes its own section; empty strings are dropped.
    /// </summary>
    private void ReadComponent(Torsavex.Licensing.StringLicense license, BitStreamReader reader) {
        string text = reader.ReadString();
        if (!string.IsNullOrEmpty(text)) {
            license.Components.Add(text);
        }
    }

    /// <summary>
    /// A 2-bit mask gives Id (null when absent) and name (empty when absent). The value is always
    /// read as length-prefixed UTF-8 bytes. Value and Id are set after creation, so anything the
    /// factory put in them is overwritten.
    /// </summary>
    private void ReadField(Torsavex.Licensing.StringLicense license, BitStreamReader reader) {
        int num = (int)reader.ReadBits(2);
        string text = null;
        if (HasFlag(num, 0)) {
            text = reader.ReadString();
        }
        string text2 = string.Empty;
        if (HasFlag(num, 1)) {
            text2 = reader.ReadString();
        }
        byte[] array = reader.ReadLengthPrefixedBytes();
        string value = System.Text.Encoding.UTF8.GetString(array, 0, array.Length);
        Torsavex.Licensing.Field field;
        if (licenseFactory != null) {
            field = licenseFactory.CreateField(text2);
        } else {
            field = new Torsavex.Licensing.Field(text2);
        }
        field.Value = value;
        field.Id = text;
        license.Fields.Add(field);
    }

    /// <summary>
    /// The 5-bit mask is read before the always-present name. The mask then chooses Id, ExpireDate,
    /// Description, Key and Data, read after the feature is created.
    /// </summary>
    private void ReadFeature(Torsavex.Licensing.StringLicense license, BitStreamReader reader) {
        int num = (int)reader.ReadBits(5);
        string name = reader.ReadString();
        Torsavex.Licensing.Feature feature = null;
        if (licenseFactory != null) {
            feature = licenseFactory.CreateFeature(name);
        } else {
            feature = new Torsavex.Licensing.Feature(name);
        }
        if (HasFlag(num, 0)) {
            feature.Id = reader.ReadString();
        }
        if (HasFlag(num, 1)) {
            feature.ExpireDate = new System.Nullable<System.DateTime>(reader.ReadFullDate());
        }
        if (HasFlag(num, 2)) {
            feature.Description = reader.ReadString();
        }
        if (HasFlag(num, 3)) {
            feature.Key = reader.ReadLengthPrefixedBytes();
        }
        if (HasFlag(num, 4)) {
            feature.Data = reader.ReadLengthPrefixedBytes();
        }
        license.Features.Add(feature);
    }

    /// <summary>
    /// A 3-bit kind picks the reader; kind 0 reads nothing more and adds nothing. Kinds 5 and 6
    /// both give a UsageRestriction, and 6 also reads ProcessList.
    /// </summary>
    private void ReadRestriction(Torsavex.Licensing.StringLicense license, BitStreamReader reader) {
        Torsavex.Licensing.Restriction value = null;
        int num = (int)reader.ReadBits(3);
        switch (num) {
            case 1:
                value = ReadBetaRestriction(reader);
                break;
            case 2:
                value = ReadDomainRestriction(reader);
                break;
            case 3:
                value = ReadHardwareRestriction(reader);
                break;
            case 4:
                value = ReadTrialRestriction(reader);
                break;
            case 5:
                value = ReadUsageRestriction(reader);
                break;
            case 6:
                value = ReadProcessUsageRestriction(reader);
                break;
            case 7:
                value = ReadCustomRestriction(reader);
                break;
        }
        if (value != null) {
            license.Restrictions.Add(value);
        }
    }

    /// <summary>
    /// Uses the same kind values and readers as ReadRestriction.
    /// </summary>
    private void ReadRestrictionV2(Torsavex.Licensing.StringLicense license, BitStreamReader reader) {
        Torsavex.Licensing.Restriction value = null;
        int num = (int)reader.ReadBits(3);
        switch (num) {
            case 1:
                value = ReadBetaRestriction(reader);
                break;
            case 2:
                value = ReadDomainRestriction(reader);
                break;
            case 3:
                value = ReadHardwareRestriction(reader);
                break;
            case 4:
                value = ReadTrialRestriction(reader);
                break;
            case 5:
                value = ReadUsageRestriction(reader);
                break;
            case 6:
                value = ReadProcessUsageRestriction(reader);
                break;
            case 7:
                value = ReadCustomRestriction(reader);
                break;
        }
        if (value != null) {
            license.Restrictions.Add(value);
        }
    }

    /// <summary>
    /// Bit 0 reads the shared restriction values through ReadRestrictionCommon; bits 1 and 2 read
    /// BuildType and RecentChanges.
    /// </summary>
    private Torsavex.Licensing.Restriction ReadBetaRestriction(BitStreamReader reader) {
        Torsavex.Licensing.BetaRestriction betaRestriction = new Torsavex.Licensing.BetaRestriction();
        int num = (int)reader.ReadBits(3);
        if (HasFlag(num, 0)) {
            ReadRestrictionCommon(reader, betaRestriction);
        }
        if (HasFlag(num, 1)) {
            betaRestriction.BuildType = reader.ReadString();
        }
        if (HasFlag(num, 2)) {
            betaRestriction.RecentChanges = reader.ReadString();
        }
        return betaRestriction;
    }

    /// <summary>
    /// Bit 0 reads the shared values; bits 1 and 2 read Domain and Role.
    /// </summary>
    private Torsavex.Licensing.Restriction ReadDomainRestriction(BitStreamReader reader) {
        Torsavex.Licensing.DomainRestriction domainRestriction = new Torsavex.Licensing.DomainRestriction();
        int num = (int)reader.ReadBits(3);
        if (HasFlag(num, 0)) {
            ReadRestrictionCommon(reader, domainRestriction);
        }
        if (HasFlag(num, 1)) {
            domainRestriction.Domain = reader.ReadString();
        }
        if (HasFlag(num, 2)) {
            domainRestriction.Role = reader.ReadString();
        }
        return domainRestriction;
    }

    /// <summary>
    /// Bit 0 reads the shared values; bit 1 reads HardwareKey as a string and bit 2 reads Data as
    /// length-prefixed bytes.
    /// </summary>
    private Torsavex.Licensing.Restriction ReadHardwareRestriction(BitStreamReader reader) {
        Torsavex.Licensing.HardwareRestriction hardwareRestriction = new Torsavex.Licensing.HardwareRestriction();
        int num = (int)reader.ReadBits(3);
        if (HasFlag(num, 0)) {
            ReadRestrictionCommon(reader, hardwareRestriction);
        }
        if (HasFlag(num, 1)) {
            hardwareRestriction.HardwareKey = reader.ReadString();
        }
        if (HasFlag(num, 2)) {
            hardwareRestriction.Data = reader.ReadLengthPrefixedBytes();
        }
        return hardwareRestriction;
    }

    /// <summary>
    /// A 6-bit mask. Counts come as encoded unsigned integers, and RunTime comes as an Int64 tick
    /// count, so 600000000 ticks gives 60 seconds.
    /// </summary>
    private Torsavex.Licensing.Restriction ReadTrialRestriction(BitStreamReader reader) {
        Torsavex.Licensing.TrialRestriction trialRestriction = new Torsavex.Licensing.TrialRestriction();
        int num = (int)reader.ReadBits(6);
        if (HasFlag(num, 0)) {
            ReadRestrictionCommon(reader, trialRestriction);
        }
        if (HasFlag(num, 1)) {
            trialRestriction.ExpireDays = new System.Nullable<int>((int)reader.ReadEncodedUInt32());
        }
        if (HasFlag(num, 2)) {
            trialRestriction.RunCount = new System.Nullable<int>((int)reader.ReadEncodedUInt32());
        }
        if (HasFlag(num, 3)) {
            trialRestriction.RunInstances = new System.Nullable<int>((int)reader.ReadEncodedUInt32());
        }
        if (HasFlag(num, 4)) {
            trialRestriction.RunTime = new System.Nullable<System.TimeSpan>(System.TimeSpan.FromTicks(reader.ReadInt64()));
        }
        if (HasFlag(num, 5)) {
            trialRestriction.Terms = reader.ReadString();
        }
        return trialRestriction;
    }

    private Torsavex.Licensing.Restriction ReadUsageRestriction(BitStreamReader reader) {
        Torsavex.Licensing.UsageRestriction usageRestriction = new Torsavex.Licensing.UsageRestriction();
        int num = (int)reader.ReadBits(3);
        if (HasFlag(num, 0)) {
            ReadRestrictionCommon(reader, usageRestriction);
        }
        if (HasFlag(num, 1)) {
            // One boolean picks between two fixed strings from StringDecoder for Usage, rather
            // than the text being stored in the key.
            usageRestriction.Usage = (reader.ReadBoolean() ? StringDecoder.DecodeString("", 57508) : StringDecoder.DecodeString("", 62091));
        }
        if (HasFlag(num, 2)) {
            usageRestriction.CanRunInVirtualEnvironment = new System.Nullable<bool>(reader.ReadBoolean());
        }
        return usageRestriction;
    }

    /// <summary>
    /// Like ReadUsageRestriction but with a 4-bit mask and its own pair of Usage strings; bit 3
    /// adds ProcessList.
    /// </summary>
    private Torsavex.Licensing.Restriction ReadProcessUsageRestriction(BitStreamReader reader) {
        Torsavex.Licensing.UsageRestriction usageRestriction = new Torsavex.Licensing.UsageRestriction();
        int num = (int)reader.ReadBits(4);
        if (HasFlag(num, 0)) {
            ReadRestrictionCommon(reader, usageRestriction);
        }
        if (HasFlag(num, 1)) {
            usageRestriction.Usage = (reader.ReadBoolean() ? StringDecoder.DecodeString("", 60101) : StringDecoder.DecodeString("", 60620));
        }
        if (HasFlag(num, 2)) {
            usageRestriction.CanRunInVirtualEnvironment = new System.Nullable<bool>(reader.ReadBoolean());
        }
        if (HasFlag(num, 3)) {
            usageRestriction.ProcessList = reader.ReadString();
        }
        return usageRestriction;
    }

    /// <summary>
    /// The name must be non-empty, and the factory must return a restriction for it, or a license
    /// exception is thrown. The factory is called with no null check, so this kind needs a
    /// LicenseManager built with a factory.
    /// </summary>
    private Torsavex.Licensing.Restriction ReadCustomRestriction(BitStreamReader reader) {
        string text = reader.ReadString();
        if (text.Length == 0) {
            throw new Torsavex.Licensing.TorsavexLicenseException(Torsavex.Licensing.LicenseStatus.BadRestrictionFormat);
        }
        Torsavex.Licensing.Restriction restriction = licenseFactory.CreateRestriction(text);
        if (restriction == null) {
            throw new Torsavex.Licensing.TorsavexLicenseException(string.Format(StringDecoder.DecodeString("", 62493), (object)text));
        }
        Torsavex.Licensing.ILicenseSerializable serializable = (object)restriction as Torsavex.Licensing.ILicenseSerializable;
        // A restriction that is not ILicenseSerializable takes nothing more from the stream.
        if (serializable == null) {
            return restriction;
        }
        // The Int32 length is read before aligning, and only the data bytes start on a byte
        // boundary; a length of zero or less reads nothing more.
        int num = reader.ReadInt32();
        if (num > 0) {
            reader.AlignToByte();
            System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(new System.IO.MemoryStream(reader.ReadBytes(num)));
            try {
                serializable.Read(binaryReader);
            } finally {
                if (binaryReader != null) {
                    ((System.IDisposable)binaryReader).Dispose();
                }
            }
        }
        return restriction;
    }

    /// <summary>
    /// A 3-bit mask: bit 0 reads Id and bit 2 reads ExpireDate; bit 1 also takes one boolean from
    /// the stream.
    /// </summary>
    private void ReadRestrictionCommon(BitStreamReader reader, Torsavex.Licensing.Restriction restriction) {
        int num = (int)reader.ReadBits(3);
        if (HasFlag(num, 0)) {
            restriction.Id = reader.ReadString();
        }
        if (HasFlag(num, 1)) {
            reader.ReadBoolean();
        }
        if (HasFlag(num, 2)) {
            restriction.ExpireDate = new System.Nullable<System.DateTime>(reader.ReadFullDate());
        }
    }

    /// <summary>
    /// The current provider is kept only if its AlgorithmName matches the name read; otherwise the
    /// factory is asked. NotSupportedException is not a license exception, so SetLicenseKey wraps
    /// it.
    /// </summary>
    private void ReadSignatureProvider(Torsavex.Licensing.StringLicense license, BitStreamReader reader) {
        string text = reader.ReadString();
        Torsavex.Licensing.ISignatureProvider provider = SignatureProvider;
        if (provider != null && provider.AlgorithmName != text) {
            provider = null;
        }
        if (provider == null) {
            provider = CreateSignatureProvider(text);
        }
        if (provider == null) {
            throw new System.NotSupportedException(string.Format(StringDecoder.DecodeString("", 57900), (object)text));
        }
        // Parameters are read into the provider before it is stored, so a failure here leaves the
        // earlier provider in place.
        ReadSignatureParameters(provider, reader);
        signatureProvider = provider;
    }

    /// <summary>
    /// Only providers that are ILicenseSerializable read anything here; for any other provider the
    /// key must carry no parameter block at this point.
    /// </summary>
    private static void ReadSignatureParameters(Torsavex.Licensing.ISignatureProvider signatureProvider, BitStreamReader reader) {
        Torsavex.Licensing.ILicenseSerializable iLicenseSerializable = (object)signatureProvider as Torsavex.Licensing.ILicenseSerializable;
        if (iLicenseSerializable == null) {
            return;
        }
        reader.AlignToByte();
        byte[] value = reader.ReadLengthPrefixedBytes();
        // An empty block skips Read, and the provider keeps its current settings.
        if (value.Length != 0) {
            System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(new System.IO.MemoryStream(value));
            try {
                iLicenseSerializable.Read(binaryReader);
            } finally {
                if (binaryReader != null) {
                    ((System.IDisposable)binaryReader).Dispose();
                }
            }
        }
    }

    private Torsavex.Licensing.ISignatureProvider CreateSignatureProvider(string signatureAlgorithmName) {
        if (licenseFactory == null) {
            return null;
        }
        return licenseFactory.CreateSignatureProvider(signatureAlgorithmName);
    }

    /// <summary>
    /// Aligns to a byte and records the position before the length prefix. That position counts
    /// from the start of the full array, mask included, which is why ReadLicenses subtracts
    /// MaskSize.
    /// </summary>
    private int ReadSignature(Torsavex.Licensing.StringLicense license, BitStreamReader reader) {
        reader.AlignToByte();
        int position = (int)reader.BaseStream.Position;
        signature = reader.ReadLengthPrefixedBytes();
        return position;
    }

    /// <summary>
    /// Tests one bit of a mask; for value 5 (0b101), offset 2 gives true and offset 1 gives false.
    /// </summary>
    private static bool HasFlag(int value, int offset) {
        return (value & (1 << offset)) != 0;
    }
}
