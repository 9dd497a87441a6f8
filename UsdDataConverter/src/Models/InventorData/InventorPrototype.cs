/*
 * Describes one prototype used by an assembly: name, full file name, internal name, folder path,
 * and a transformation kept as the caller's double array.
 */
namespace UsdDataConverter.Models.InventorData
{
    public class InventorPrototype
    {
        public InventorPrototype(string name, string fullFileName, string internalName, string folderPath, double[] transformation)
        { 
			Name = name;
			FullFileName = fullFileName;
			InternalName = internalName;
			FolderPath = folderPath;
			Transformation = transformation;
        }

        public string Name { get; }
        public string FullFileName { get; }
        public string InternalName { get; }
        public string FolderPath { get; }
        public double[] Transformation { get;}
    }
}
