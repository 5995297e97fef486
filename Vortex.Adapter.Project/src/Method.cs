/*
 * Data holder for one method of a block: the owning block's name, the method name, and its
 * declaration and implementation text.
 */
namespace Vortex.Adapter.Project
{
    public class Method
    {

        public string BlockName { get; set; }
        public string MethodName { get; set; }
        public string Declaration { get; set; }
        public string Implementation { get; set; }

    }
}
