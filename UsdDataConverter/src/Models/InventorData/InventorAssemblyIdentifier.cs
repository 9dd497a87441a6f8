/*
 * Identifies an Inventor assembly by a pair of values taken from its document: the internal name
 * and the full file name. Two identifiers are equal only when both values match, so it can serve
 * as a dictionary or set key.
 */
using System;
using Inventor;
namespace UsdDataConverter.Models.InventorData
{
    public class InventorAssemblyIdentifier
    {
        private readonly string _id;
        private readonly string _name;

        private InventorAssemblyIdentifier(string id, string name)
        {
            _id = id;
            _name = name;
        }

        public static InventorAssemblyIdentifier Create(Document assemblyDocument)
        {
            var id = assemblyDocument.InternalName;
            var name = assemblyDocument.FullFileName;
            // The constructor only throws when both values are null or empty, so an identifier
            // with just one of them set is still accepted.
            if (string.IsNullOrEmpty(id) && string.IsNullOrEmpty(name))
                throw new ArgumentException("Can't create assembly identifier with empty 'name' and 'id'");

            return new InventorAssemblyIdentifier(id, name);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is InventorAssemblyIdentifier identifier)) return false;
            
            // A null or non-identifier argument gives false.
            return _id == identifier._id && identifier._name == _name;
        }

        public override int GetHashCode()
        {
            return _id.GetHashCode() & _name.GetHashCode();
        }
    }
}
