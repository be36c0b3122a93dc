using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace BrameVan.Common.RefData
{
    public static class XmlUtility
    {
        public static void CopyData(XDocument SourceXmlDoc, XDocument TargetXmlDoc,
                                    string SourceXPath, string TargetXPath)
        {
            // Only the text value is copied; the target keeps its attributes and name, and setting
            // Value replaces any child elements.
            if (SourceXmlDoc == null) { throw new ArgumentNullException("SourceXmlDoc"); }
            if (TargetXmlDoc == null) { throw new ArgumentNullException("TargetXmlDoc"); }
            if (string.IsNullOrWhiteSpace(SourceXPath)) { throw new ArgumentNullException("SourceXPath"); }
            if (string.IsNullOrWhiteSpace(TargetXPath)) { throw new ArgumentNullException("TargetXPath"); }

            XElement sourceNode = GetElementByXPath(SourceXmlDoc, SourceXPath);
            XElement targetNode = GetElementByXPath(TargetXmlDoc, TargetXPath);

            targetNode.Value = sourceNode.Value;
        }

        public static void ImportElement(XDocument SourceXDoc, XDocument TargetXDoc, string SourceXPath, string TargetXPath)
        {
            if (SourceXDoc == null) { throw new ArgumentNullException("SourceXDoc"); }
            if (TargetXDoc == null) { throw new ArgumentNullException("TargetXDoc"); }
            if (string.IsNullOrWhiteSpace(SourceXPath)) { throw new ArgumentNullException("SourceXPath"); }
            if (string.IsNullOrWhiteSpace(TargetXPath)) { throw new ArgumentNullException("TargetXPath"); }

            XElement sourceNode = GetElementByXPath(SourceXDoc, SourceXPath);
            XElement targetNode = GetElementByXPath(TargetXDoc, TargetXPath);
            // Adding an already-parented node makes LINQ to XML clone it, so the source document
            // is left unchanged.
            targetNode.Add(sourceNode);            
        }

        public static void ImportElement(XElement ElementToImport, XDocument TargetXDoc, string TargetXPath)
        {
            if (ElementToImport == null) { throw new ArgumentNullException("ElementToImport"); }
            if (TargetXDoc == null) { throw new ArgumentNullException("TargetXDoc"); }
            if (string.IsNullOrWhiteSpace(TargetXPath)) { throw new ArgumentNullException("TargetXPath"); }

            XElement targetNode = GetElementByXPath(TargetXDoc, TargetXPath);
            targetNode.Add(ElementToImport);
        }

        /// <summary>
        /// This method takes a document (XDocument or Root XElement) and XPath to search and retrieve
        /// the desired node. If namespace resolver is passed, it will compare against that namespace. 
        /// Otherwise empty namespace will be used.
        /// If element is not available for the given XPath, it will throw XmlException.
        /// </summary>
        /// <param name="Doc"></param>
        /// <param name="XPath"></param>
        /// <param name="XmlNamespaceResolver"></param>
        /// <returns></returns>
        public static XElement GetElementByXPath(XContainer Doc, string XPath,
                                                    IXmlNamespaceResolver XmlNamespaceResolver = null)
        {
            if (Doc == null) { throw new ArgumentNullException("XElement"); }
            if (XPath == null) { throw new ArgumentNullException("XPath"); }

            XElement XElem = null;
            if (XmlNamespaceResolver == null)
            {
                XElem = Doc.XPathSelectElement(XPath);
            }
            else
            {
                XElem = Doc.XPathSelectElement(XPath, XmlNamespaceResolver);
            }
            if (XElem == null)
            {
                // Callers rely on this throw instead of a null check; only the first matching
                // element is returned.
                throw new XmlException(string.Format("Element is not found for given XPath '{0}'", XPath));
            }
            return XElem;
        }

        /// <summary>
        /// This method takes a document (XDocument or Root XElement) and XPath to search and retrieve
        /// the desired nodes. If namespace resolver is passed, it will compare against that namespace. 
        /// Otherwise empty namespace will be used.
        /// If the selection yields no result set, it will throw XmlException.
        /// </summary>
        /// <param name="Doc"></param>
        /// <param name="XPath"></param>
        /// <param name="XmlNamespaceResolver"></param>
        /// <returns></returns>
        public static IEnumerable<XElement> GetElementsByXPath(XContainer Doc, string XPath,
                                                                IXmlNamespaceResolver XmlNamespaceResolver = null)
        {
            if (Doc == null) { throw new ArgumentNullException("XElement"); }
            if (XPath == null) { throw new ArgumentNullException("XPath"); }

            IEnumerable<XElement> XElements = null;
            if (XmlNamespaceResolver == null)
            {
                XElements = Doc.XPathSelectElements(XPath);
            }
            else
            {
                XElements = Doc.XPathSelectElements(XPath, XmlNamespaceResolver);
            }
            // XPathSelectElements yields an empty sequence rather than null, so this branch does
            // not fire on a missing path.
            if (XElements == null)
            {
                throw new XmlException(string.Format("Elements are not found for given XPath '{0}'", XPath));
            }
            return XElements;
        }

        public static void ReplaceWith(XDocument Doc, string XPath, object Content)
        {
            if (Doc == null) { throw new ArgumentNullException("XElement"); }
            if (XPath == null) { throw new ArgumentNullException("XPath"); }
            if (Content == null) { throw new ArgumentNullException("Content"); }

            XElement element = GetElementByXPath(Doc, XPath);
            // Content may be an XElement, text, or a sequence, as accepted by XNode.ReplaceWith.
            element.ReplaceWith(Content);
        }

        /// <summary>
        /// Find element with the given XPath and return it's inner text.
        /// If element is not available, XmlException is thrown.
        /// </summary>
        /// <param name="Doc"></param>
        /// <param name="XPath"></param>
        /// <param name="XmlNamespaceResolver"></param>
        /// <returns></returns>
        public static string GetElementValueByXPath(XContainer Doc, string XPath, IXmlNamespaceResolver XmlNamespaceResolver = null)
        {
            string value = null;
            XElement element = GetElementByXPath(Doc, XPath, XmlNamespaceResolver);
            // The lookup throws when nothing is found, so value is never null because the element
            // is missing.
            if (element != null)
            {
                value = element.Value;
            }

            return value;
        }
    }
}
