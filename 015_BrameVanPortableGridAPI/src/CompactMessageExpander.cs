using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json.Linq;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Used to expand the messages received from the order management system
    /// </summary>
    public class CompactMessageExpander
    {
        #region Constants
        private const string BIT_SET_MAP_KEY = "bitSetMap";
        private const string DATA_MAP_KEY = "dataMap";
        /// <summary>
        /// Only the low 7 bits of each integer in a bit set are used as flags. An array of n
        /// integers therefore maps to 7*n field positions, for example [5, 1] giving bits
        /// 1,0,1,0,0,0,0,1,0,0,0,0,0,0.
        /// </summary>
        private const int BIT_SET_COUNT = 7;
        #endregion

        /// <summary>
        /// Data values are separated by the control character U+0001.
        /// </summary>
        private static char[] MSG_DELIMIETR = new char[] { (char)1 };

        // Start of Public Methods
        public static Dictionary<string, string> Expand(string EncodedMessage)
        {
            Dictionary<string, string> DecodedMessage = new Dictionary<string, string>();
            try
            {
                // Null input gives an empty dictionary. Any parse failure below also returns
                // whatever fields were decoded before the exception, which may be partial.
                if (EncodedMessage == null) { return DecodedMessage; }

                MessageTemplateDictionary MessageTemplateDictionaryObj = MessageTemplateBuilder.GetTemplate();

                //Parse the encoded message into sets of BitSetMap and DataMap strings
                JObject JsonMsgObj = JObject.Parse(EncodedMessage);
                // Throws when "bitSetMap" or "dataMap" is missing. The exception is caught and
                // logged below.
                JObject BitSetMap = (JObject)JsonMsgObj[BIT_SET_MAP_KEY];
                Dictionary<string, int[]> BitSetMapCollection = GetBitSetMap(BitSetMap);

                JObject DataMap = (JObject)JsonMsgObj[DATA_MAP_KEY];
                Dictionary<string, List<string>> DataMapCollection = GetDataMap(DataMap);

                // Data values are positional. The n-th set bit takes the n-th value, so bit set
                // and data list must agree in order and count, or fields get shifted values or an
                // index error.
                int DataMapIndex = 0;

                //Extract base fields
                for (int BitIndex = 0; BitIndex < MessageTemplateDictionaryObj.FieldTypeCollection.Count; BitIndex++)
                {
                    // Grouped positions carry no value in the base data list, so skipping them
                    // here keeps DataMapIndex aligned with it. Their content is decoded from their
                    // own keys instead.
                    if (MessageTemplateDictionaryObj.FieldTypeCollection[BitIndex] == FieldTypes.Grouped) { continue; }
                    // The template length drives this loop. A template longer than 7 times the
                    // number of base integers throws IndexOutOfRange.
                    if (BitSetMapCollection[MessageTemplateBuilder.BASE_FIELDS_BITSET_KEY][BitIndex] == 0) { continue; }

                    FieldMetaData FieldMetaDataObj = MessageTemplateDictionaryObj.GetFieldMetaData(MessageTemplateBuilder.BASE_FIELDS_BITSET_KEY, BitIndex);
                    string FieldName = FieldMetaDataObj.Name;
                    string FieldValue = DataMapCollection[MessageTemplateBuilder.BASE_FIELDS_BITSET_KEY][DataMapIndex];
                    DecodedMessage[FieldName] = FieldValue;
                    DataMapIndex++;
                }

                //Extract the grouped data fields
                ExtractGroupedDataFields(MessageTemplateDictionaryObj, BitSetMapCollection, DataMapCollection, DecodedMessage);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at CompactMessageExpander.Expand. Message received: ", ex);
            }

            return DecodedMessage;
        }
        // End of Public Methods

        // Start of Private Methods
        /// <summary>
        /// Converts the BitSet JSON object to Key-Value collection
        /// </summary>
        /// <param name="BitSetMap">JSON object holding the bit sets</param>
        /// <returns></returns>
        private static Dictionary<string, int[]> GetBitSetMap(JObject BitSetMap)
        {
            Dictionary<string, int[]> BitSetMapCollection = new Dictionary<string, int[]>();

            foreach (var KeyValuePair in BitSetMap)
            {
                JArray SetCollection = (JArray)BitSetMap[KeyValuePair.Key];
                int[] BitSetCollection = GetBits(SetCollection);
                BitSetMapCollection[KeyValuePair.Key] = BitSetCollection;
            }

            return BitSetMapCollection;
        }

        /// <summary>
        /// Iterates through the BitSet collection and extracts the bit values from Integers
        /// </summary>
        /// <param name="BitSetArr">BitSet</param>
        /// <returns>Integer array containing bit values</returns>
        private static int[] GetBits(JArray BitSetArr)
        {
            List<int> SetBitSetCollection = new List<int>();
            for (int I = 0; I < BitSetArr.Count; I++)
            {
                int[] BitCollection = GetBits(int.Parse(BitSetArr[I].ToString()));
                // BitArray is least-significant bit first, so bit 0 of each integer maps to the
                // first field position of its 7-bit block.
                SetBitSetCollection.AddRange(BitCollection.Take(BIT_SET_COUNT));
            }

            return SetBitSetCollection.ToArray();
        }

        /// <summary>
        /// Extract the bit values from the given Integer
        /// </summary>
        /// <param name="Input">integer</param>
        /// <returns>Integer array containing the bit values of the input integer</returns>
        private static int[] GetBits(int Input)
        {
            byte[] inputBytes = BitConverter.GetBytes(Input);
            System.Collections.BitArray bitArray = new System.Collections.BitArray(inputBytes);

            int[] bits = bitArray.Cast<bool>().Select(bit => bit ? 1 : 0).ToArray();

            return bits;
        }

        /// <summary>
        /// Converts the DataMap string to Key-Value collection
        /// </summary>
        /// <param name="DataMap">raw data map</param>
        /// <returns></returns>
        private static Dictionary<string, List<string>> GetDataMap(JObject DataMap)
        {
            Dictionary<string, List<string>> DataMapCollection = new Dictionary<string, List<string>>();

            foreach (var KeyValuePair in DataMap)
            {
                string DelimitedText = DataMap[KeyValuePair.Key].ToString();
                List<string> FieldCollection = GetDataFields(DelimitedText);

                DataMapCollection[KeyValuePair.Key] = FieldCollection;
            }

            return DataMapCollection;
        }

        /// <summary>
        /// Returns the array of data fields by splitting the input string using delimiter
        /// </summary>
        /// <param name="DelimitedText">The string which has to be split"</param>
        /// <returns></returns>
        private static List<string> GetDataFields(string DelimitedText)
        {
            // Empty text yields null rather than an empty list. Any set bit in that group then
            // throws on indexing.
            if (string.IsNullOrEmpty(DelimitedText)) { return null; }
            
            // StringSplitOptions.None keeps empty strings, because an empty value is still a
            // positional field.
            string[] DataFields = DelimitedText.Split(MSG_DELIMIETR, StringSplitOptions.None);

            List<string> DataFieldCollection = new List<string>(DataFields);

            return DataFieldCollection;
        }

        private static void ExtractGroupedDataFields(
            MessageTemplateDictionary MessageTemplateDictionaryObj,
            Dictionary<string, int[]> BitSetMapCollection, 
            Dictionary<string, List<string>> DataMapCollection,
            Dictionary<string, string> DecodedMessage)
        {
            // Every non-base key is treated as a group. It must exist in BitSetKeyDataKeyMap, and
            // its data key must exist in the data map, otherwise KeyNotFoundException is thrown.
            foreach (string BitSetKey in BitSetMapCollection.Keys)
            {
                if (BitSetKey == MessageTemplateBuilder.BASE_FIELDS_BITSET_KEY) { continue; }

                int[] BitSetArr = BitSetMapCollection[BitSetKey];
                List<string> DataFieldCollection = DataMapCollection[MessageTemplateDictionaryObj.BitSetKeyDataKeyMap[BitSetKey]];

                // The data index restarts at 0 for each group, since each group has its own data
                // list.
                int MessageTemplateDictionaryObjIndex = 0;
                //Extract the grouped fields corresponds to the Data fields
                for (int BitIndex = 0; BitIndex < BitSetArr.Length; BitIndex++)
                {
                    if (BitSetArr[BitIndex] == 0) { continue; }

                    // A set bit with no template entry gets the default FieldMetaData, whose Name
                    // is not set in the code shown.
                    string FieldName = MessageTemplateDictionaryObj.GetFieldMetaData(BitSetKey, BitIndex).Name;
                    string FieldValue = DataFieldCollection[MessageTemplateDictionaryObjIndex];

                    DecodedMessage[FieldName] = FieldValue;
                    MessageTemplateDictionaryObjIndex++;
                }
            }
        }
        // End of Private Methods
    }
}
