/*
 * Every source builds an Asn1Parser; derived interfaces add opening a stream, unwrapping to
 * another source, or selecting a slot by index.
 */
using System.IO;

internal interface IValueSource {
  Asn1Parser Build();
}

internal interface IStreamSource : IValueSource {
  Stream OpenStream();
}

internal interface ISourceWrapper : IValueSource {
  IValueSource Unwrap();
}

internal interface ISourceChain : IValueSource {
  IValueSource Unwrap();
}

internal interface ISlotSource : IValueSource {
  int SlotCount { get; }
  IValueSource Select(int index, bool create);
}

internal interface IAlternateSource : IValueSource {
  IValueSource Unwrap();
}

internal interface ITextSource {
  string GetText();
}
