/*
 * Gives each PLC type name a CLR type as the type argument of an empty OnlinerBase<T> subclass, so
 * a class's base type alone carries the mapping. The using brings in TimeSpan and DateTime for the
 * time and date types.
 */
using System;

namespace Vortex.Connector.ValueTypes
{
    /// <summary>
    /// The base of each Onliner class: T is the CLR type of the PLC value, which the compiler reads from it.
    /// </summary>
    public abstract class OnlinerBase<T>
    {
    }

    public class OnlinerBool : OnlinerBase<bool> { }
    public class OnlinerByte : OnlinerBase<byte> { }
    public class OnlinerWord : OnlinerBase<ushort> { }
    public class OnlinerDWord : OnlinerBase<uint> { }
    /// <summary>
    /// USInt and Byte both take byte, as Word and UInt both take ushort, so the CLR type alone
    /// cannot tell these PLC types apart.
    /// </summary>
    public class OnlinerUSInt : OnlinerBase<byte> { }
    public class OnlinerSInt : OnlinerBase<sbyte> { }
    public class OnlinerInt : OnlinerBase<short> { }
    public class OnlinerDInt : OnlinerBase<int> { }
    public class OnlinerUInt : OnlinerBase<ushort> { }
    public class OnlinerUDInt : OnlinerBase<uint> { }
    public class OnlinerLInt : OnlinerBase<long> { }
    public class OnlinerULInt : OnlinerBase<ulong> { }
    /// <summary>
    /// LWord shares ulong with ULInt, and Bit below shares bool with Bool.
    /// </summary>
    public class OnlinerLWord : OnlinerBase<ulong> { }
    public class OnlinerBit : OnlinerBase<bool> { }
    public class OnlinerReal : OnlinerBase<float> { }
    public class OnlinerLReal : OnlinerBase<double> { }
    /// <summary>
    /// Time, LTime and TimeOfDay all take TimeSpan, and Date and DateTime both take DateTime;
    /// String and WString both take string.
    /// </summary>
    public class OnlinerTime : OnlinerBase<TimeSpan> { }
    public class OnlinerLTime : OnlinerBase<TimeSpan> { }
    public class OnlinerDate : OnlinerBase<DateTime> { }
    public class OnlinerDateTime : OnlinerBase<DateTime> { }
    public class OnlinerTimeOfDay : OnlinerBase<TimeSpan> { }
    public class OnlinerString : OnlinerBase<string> { }
    public class OnlinerWString : OnlinerBase<string> { }
}
