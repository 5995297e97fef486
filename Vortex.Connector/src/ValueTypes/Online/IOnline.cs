/*
 * Declares twenty-three empty interfaces, one per PLC type name, matching the IShadow interfaces
 * and the Onliner classes name for name. They have no members, so implementing one adds no
 * obligation and only marks a type with that PLC type; nothing here reads or writes a value.
 */
namespace Vortex.Connector.ValueTypes.Online
{
    // The online (controller side) value of each PLC type.
    public interface IOnlineBool { }
    public interface IOnlineByte { }
    public interface IOnlineWord { }
    public interface IOnlineDWord { }
    public interface IOnlineUSInt { }
    public interface IOnlineSInt { }
    public interface IOnlineInt { }
    public interface IOnlineDInt { }
    public interface IOnlineUInt { }
    public interface IOnlineUDInt { }
    public interface IOnlineLInt { }
    public interface IOnlineULInt { }
    public interface IOnlineLWord { }
    public interface IOnlineBit { }
    public interface IOnlineReal { }
    public interface IOnlineLReal { }
    public interface IOnlineTime { }
    public interface IOnlineLTime { }
    public interface IOnlineDate { }
    public interface IOnlineDateTime { }
    public interface IOnlineTimeOfDay { }
    public interface IOnlineString { }
    public interface IOnlineWString { }
}
