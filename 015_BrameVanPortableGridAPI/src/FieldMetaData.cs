/*
 * Holds a bit index, a field name and a data-type name, set once by the constructor and exposed
 * through getters only; a default instance has index 0 and null names.
 */
namespace BrameVan.Portable.GridAPI
{
    public struct FieldMetaData
    {
        int index;
        string name;
        string dataType;

        public FieldMetaData(int BitIndex, string FieldName, string DataTypeName)
        {
            index = BitIndex;
            name = FieldName;
            dataType = DataTypeName;
        }

        public int Index
        {
            get { return index; }
        }

        public string Name
        {
            get { return name; }
        }

        public string DataType
        {
            get { return dataType; }
        }
    }
}
