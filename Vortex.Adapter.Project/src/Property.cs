/*
 * Data holder for one property of a block: the owning block's name, the property name, its
 * declaration, and separate getter and setter implementation text.
 */
namespace Vortex.Adapter.Project
{
    public class Property
    {

        public string BlockName { get; set; }
        public string PropertyName { get; set; }
        public string Declaration { get; set; }
        public string GetImplementation { get; set; }
        public string SetImplementation { get; set; }
        
        

    }
}
