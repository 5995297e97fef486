/*
 * Declares an empty internal class whose constructor does nothing.
 */
using System.Xml;

namespace Vortex.Adapter.Project.Xml.Tc3.Xml.PlcPous
{
    class Class1
    {
        public Class1()
        {
        }
    }
}
