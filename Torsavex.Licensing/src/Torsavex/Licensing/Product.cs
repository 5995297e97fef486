/*
 * Holds six descriptive product values as settable strings, and can be built empty or copied field
 * by field from another instance.
 */
using System;

namespace Torsavex.Licensing
{
    public sealed class Product
    {
        public String Id { get; set; }

        public String Name { get; set; }

        public String Version { get; set; }

        public String Copyright { get; set; }

        public String Url { get; set; }

        public String Description { get; set; }

        public Product()
        {
        }

        /// <summary>
        /// Copies the six values one by one, and strings are immutable, so later changes to either
        /// instance do not affect the other.
        /// </summary>
        public Product(Product other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            this.Id = other.Id;
            this.Name = other.Name;
            this.Version = other.Version;
            this.Copyright = other.Copyright;
            this.Url = other.Url;
            this.Description = other.Description;
        }
    }
}
