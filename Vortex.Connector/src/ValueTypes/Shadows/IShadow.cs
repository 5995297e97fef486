/*
 * Declares twenty-three empty interfaces, one per PLC type name, paired name for name with the
 * IOnline interfaces. They have no members, so implementing one adds no obligation and only marks
 * a type with that PLC type's shadow value; nothing here holds or converts a value.
 */
namespace Vortex.Connector.ValueTypes.Shadows
{
    // The shadow (application side) value of each PLC type.
    public interface IShadowBool { }
    public interface IShadowByte { }
    public interface IShadowWord { }
    public interface IShadowDWord { }
    public interface IShadowUSInt { }
    public interface IShadowSInt { }
    public interface IShadowInt { }
    public interface IShadowDInt { }
    public interface IShadowUInt { }
    public interface IShadowUDInt { }
    public interface IShadowLInt { }
    public interface IShadowULInt { }
    public interface IShadowLWord { }
    public interface IShadowBit { }
    public interface IShadowReal { }
    public interface IShadowLReal { }
    public interface IShadowTime { }
    public interface IShadowLTime { }
    public interface IShadowDate { }
    public interface IShadowDateTime { }
    public interface IShadowTimeOfDay { }
    public interface IShadowString { }
    public interface IShadowWString { }
}
