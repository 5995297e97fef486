/*
 * Builds a JSON report describing an exception together with the report's properties and
 * environment and system details. Build fills a fresh inner document section by section, then
 * wraps it as one payload property under a header object that becomes the final document. When the
 * options carry a non-empty encryption key, the constructor creates a KeyedReportEncryptor
 * provider, and Build replaces the payload with the transformer's output for the compact JSON
 * text. Content serializes that final root on first read and caches it, so Build must run before
 * Content or Document are used.
 */
using System;
using Torsavex.Licensing;

internal sealed class ExceptionReport : Report
{
  private ExceptionReportOptions options;

  private ITransformerProvider transformerProvider;

  private Exception sourceException;

  private JsonObject document;

  private string content;

  /// <summary>
  /// Both arguments are required. A null or empty key leaves transformerProvider null, so Build
  /// then embeds the payload as plain JSON.
  /// </summary>
  public ExceptionReport(Exception exception, ExceptionReportOptions options) : base(StringDecoder.DecodeString("", 59891))
  {
    if (exception == null)
    {
      throw new ArgumentNullException(StringDecoder.DecodeString("", 59733));
    }
    if (options == null)
    {
      throw new ArgumentNullException(StringDecoder.DecodeString("", 59351));
    }
    this.sourceException = exception;
    this.options = options;
    if (!string.IsNullOrEmpty(options.EncryptionKey))
    {
      this.transformerProvider = new KeyedReportEncryptor(options.EncryptionKey);
    }
  }

  public Exception SourceException
  {
    get
    {
      return this.sourceException;
    }
  }

  /// <summary>
  /// The cache is cleared by Build, so a rebuilt report is serialized again on the next read.
  /// </summary>
  public override string Content
  {
    get
    {
      if (this.content == null)
      {
        this.content = this.document.ToString();
      }
      return this.content;
    }
  }

  internal JsonObject Document
  {
    get
    {
      return this.document;
    }
  }

  /// <summary>
  /// The four sections are added to the inner document before the header exists, so the Add methods
  /// write through Document into the payload rather than into the root.
  /// </summary>
  public override void Build()
  {
    this.document = new JsonObject();
    this.document.Indented = this.options.Formatted;
    this.content = null;
    this.AddProperties();
    this.AddException();
    this.AddEnvironmentInformation();
    this.AddSystemInformation();
    JsonObject root = this.CreateHeader();
    JsonProperty payload = new JsonProperty(StringDecoder.DecodeString("", 59009), this.document);
    if (this.transformerProvider != null)
    {
      ITextTransformer transformer = this.transformerProvider.CreateTransformer();
      if (transformer != null)
      {
        // Indentation is switched off before serializing, so the transformer always receives
        // compact JSON whatever Formatted says.
        this.document.Indented = false;
        payload.Value = transformer.Transform(payload.Value.ToString());
      }
    }
    root.Add(payload);
    // From here on, Document and Content refer to the header-wrapped root rather than the inner
    // section document.
    this.document = root;
  }

  private JsonObject CreateHeader()
  {
    JsonObject header = new JsonObject
    {
      Indented = this.options.Formatted
    };
    header.AddProperty(StringDecoder.DecodeString("", 60892), StringDecoder.DecodeString("", 60399));
    header.AddProperty(StringDecoder.DecodeString("", 57801), Report.FormatVersion);
    // The current UTC time is used when base.Date is null.
    header.AddProperty(StringDecoder.DecodeString("", 61867), base.Date ?? DateTime.UtcNow);
    header.AddProperty(StringDecoder.DecodeString("", 63467), !string.IsNullOrEmpty(this.options.EncryptionKey));
    return header;
  }

  private void AddProperties()
  {
    // Each Add method swallows any exception, so a section that fails is simply missing while the
    // other sections still appear in the report.
    try
    {
      this.Document.AddProperty(StringDecoder.DecodeString("", 62949), base.Properties);
    }
    catch
    {
    }
  }

  private void AddException()
  {
    Exception exception = this.SourceException;
    if (exception == null)
    {
      return;
    }
    try
    {
      JsonObject exceptionReport = Utilities.BuildExceptionReport(exception, true, true);
      this.Document.AddProperty(StringDecoder.DecodeString("", 60363), exceptionReport);
    }
    catch
    {
    }
  }

  private void AddSystemInformation()
  {
    try
    {
      new SystemReportBuilder(this.Document, this.options.System).Refresh();
    }
    catch
    {
    }
  }

  private void AddEnvironmentInformation()
  {
    try
    {
      new EnvironmentReporter(this.Document, this.options.Environment).Refresh();
    }
    catch
    {
    }
  }
}
