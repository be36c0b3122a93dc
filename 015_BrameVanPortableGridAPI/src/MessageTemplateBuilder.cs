/*
 * Loads the compact message template from an embedded XML resource on first use and caches it in a
 * static field for CompactMessageExpander. Each top-level field element adds either a simple base
 * field keyed by its bitIndex, or a grouped field. A grouped field's inner fields get their own
 * collection under the group's bit set key, plus a map from that key to its data key.
 * MessageTemplateDictionary also records, per base bit index, whether the slot is simple or
 * grouped. The expander uses this to skip grouped slots when reading base values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Schema;
using System.Xml.Linq;

using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public class MessageTemplateBuilder
    {
        // Start of Fields
        private const string FIELD_TYPE_GROUPED = "GROUPED";
        public const string BASE_FIELDS_BITSET_KEY = "base";
        private static MessageTemplateDictionary messageTemplateDictionary;
        // End of Fields

        // Start of Public Methods
        public static MessageTemplateDictionary GetTemplate()
        {
            // Later calls return the cached object and nothing reloads it, so the template is read
            // at most once per process.
            if (messageTemplateDictionary != null) { return messageTemplateDictionary; }

            messageTemplateDictionary = new MessageTemplateDictionary();
            FieldMetaDataCollection BaseFields = new FieldMetaDataCollection();

            // The resource name must match exactly, and the XML must contain a fields element
            // directly under the root.
            Stream schemaReader = typeof(MessageTemplateBuilder).Assembly.GetManifestResourceStream("BrameVan.Portable.GridAPI.Parsers.CD_Msg_Template.xml");

            //Get the message template XML and build the message template dictionary
            XDocument XDoc = XDocument.Load(schemaReader);
            IEnumerable<XElement> Fields = XDoc.Root.Element("fields").Elements();

            foreach (XElement FieldElementObj in Fields)
            {
                string ResponseFieldType = FieldElementObj.Element("responseFieldType").Value;
                if (ResponseFieldType == FIELD_TYPE_GROUPED)
                {
                    string BitSetKey = FieldElementObj.Element("groupBitSetKey").Value;
                    string DataKey = FieldElementObj.Element("groupDataKey").Value;
                    messageTemplateDictionary.BitSetKeyDataKeyMap[BitSetKey] = DataKey;

                    IEnumerable<XElement> InnerFields = FieldElementObj.Element("innerFields").Element("fields").Elements();
                    FieldMetaDataCollection GroupFields = GetFieldMetaDataCollection(InnerFields);
                    messageTemplateDictionary[BitSetKey] = GroupFields;

                    // The group's own bitIndex marks its slot in the base bit set as Grouped. Its
                    // inner fields are indexed separately, within the group's own bit set.
                    int BitIndex = int.Parse(FieldElementObj.Element("bitIndex").Value);
                    messageTemplateDictionary.SetGroupType(BitIndex, FieldTypes.Grouped);
                }
                else
                {
                    FieldMetaData FieldDetails = GetFieldDetails(FieldElementObj);
                    // A repeated bitIndex overwrites the field stored earlier under that index.
                    BaseFields[FieldDetails.Index] = FieldDetails;
                    messageTemplateDictionary.SetGroupType(FieldDetails.Index, FieldTypes.Simple);
                }
            }
            messageTemplateDictionary[BASE_FIELDS_BITSET_KEY] = BaseFields;

            return messageTemplateDictionary;
        }
        // End of Public Methods

        // Start of Private Methods
        private static FieldMetaDataCollection GetFieldMetaDataCollection(IEnumerable<XElement> ElementCollection)
        {
            FieldMetaDataCollection ReturnObj = new FieldMetaDataCollection();
            foreach (XElement ElementObj in ElementCollection)
            {
                FieldMetaData FieldDetails = GetFieldDetails(ElementObj);
                ReturnObj[FieldDetails.Index] = FieldDetails;
            }

            return ReturnObj;
        }

        private static FieldMetaData GetFieldDetails(XElement ElementObj)
        {
            int FieldIndex = int.Parse(ElementObj.Element("bitIndex").Value);
            string FieldName = ElementObj.Element("fieldName").Value;
            string DateType = ElementObj.Element("dataType").Value;

            FieldMetaData FieldDetails = new FieldMetaData(FieldIndex, FieldName, DateType);
            return FieldDetails;
        }
        // End of Private Methods
    }

    /// <summary>
    /// Class defines Key-FieldMetaData collection and also maintains the index of the fields in the message template
    /// </summary>
    public class MessageTemplateDictionary : Dictionary<string, FieldMetaDataCollection>
    {
        // Start of Fields
        private List<FieldTypes> fieldTypeList = new List<FieldTypes>();
        private Dictionary<string, string> bitSetKeyDataKeyMap = new Dictionary<string, string>();
        // End of Fields

        // Start of Public Methods
        public void SetGroupType(int Index, FieldTypes FieldType)
        {
            // A type is appended only when Index equals the current count, so fields must arrive
            // in bitIndex order 0, 1, 2 and so on, without gaps. For example, with indices 0, 1
            // and 3, index 3 is not recorded because the count is 2 when it arrives.
            if (Index == this.fieldTypeList.Count)
            {
                this.fieldTypeList.Add(FieldType);
            }
            else if (Index < this.fieldTypeList.Count)
            {
                // An index already present is overwritten, so the last element with that bitIndex
                // decides its type.
                this.fieldTypeList[Index] = FieldType;
            }
        }

        /// <summary>
        /// Returns the field corresponds to the given index
        /// </summary>
        /// <param name="GroupKey"></param>
        /// <param name="BitIndex"></param>
        /// <returns></returns>
        public FieldMetaData GetFieldMetaData(string GroupKey, int BitIndex)
        {
            // A missing group key or bit index returns a new default FieldMetaData rather than
            // throwing.
            FieldMetaData ReturnObj = new FieldMetaData();
            if (!this.ContainsKey(GroupKey)) { return ReturnObj; }
            if (this[GroupKey].ContainsKey(BitIndex))
            {
                ReturnObj = this[GroupKey][BitIndex];
            }

            return ReturnObj;
        }
        // End of Public Methods

        // Start of Properties
        public List<FieldTypes> FieldTypeCollection
        {
            get
            {
                // The expander uses this list's Count as the number of base bits it reads.
                return this.fieldTypeList;
            }
        }

        public Dictionary<string, string> BitSetKeyDataKeyMap
        {
            get
            {
                return this.bitSetKeyDataKeyMap;
            }
        }
        // End of Properties
    }

    /// <summary>
    /// Keyed by bit index within a single bit set, either the base set or one group.
    /// </summary>
    public class FieldMetaDataCollection: Dictionary<int, FieldMetaData>
    { }
}
