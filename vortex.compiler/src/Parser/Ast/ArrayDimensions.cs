/*
 * Holds an index and a dimension as two plain integers with get and set access; both start at zero
 * when the parameterless constructor is used.
 */
using System;

namespace vortex.compiler.Parser.Ast
{
    public class ArrayDimensions
    {
        public ArrayDimensions() { }

        public ArrayDimensions(ArrayDimensions dimension)
        {
            
        }
        public int Index
        {
            get => _index; 
            set => _index = value; 
        }

        public int Dimension
        {
            get => _dimension; 
            set => _dimension = value; 
        }

        private int _index;
        private int _dimension;
    }

}
