/*
 * Contract for an object that displays a restriction message when asked.
 */
namespace Talrivo.Licencing
{
    internal interface IRestrictionMessage
    {
        void ShowMessage();
    }
}
