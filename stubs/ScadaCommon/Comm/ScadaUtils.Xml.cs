// Stand-in for the SCADA platform's utilities (host code, not rebuilt): the XML helpers that the driver's config classes call.
using System.Globalization;
using System.Xml;

namespace Scada
{
    public static partial class ScadaUtils
    {
        public static string GetAttrAsString(XmlElement xmlElem, string attrName, string defaultVal = "") =>
            xmlElem.HasAttribute(attrName) ? xmlElem.GetAttribute(attrName) : defaultVal;

        public static bool GetAttrAsBool(XmlElement xmlElem, string attrName, bool defaultVal = false) =>
            bool.TryParse(xmlElem.GetAttribute(attrName), out bool val) ? val : defaultVal;

        public static int GetAttrAsInt(XmlElement xmlElem, string attrName, int defaultVal = 0) =>
            int.TryParse(xmlElem.GetAttribute(attrName), NumberStyles.Integer, CultureInfo.InvariantCulture,
                out int val) ? val : defaultVal;

        public static void SetAttribute(XmlElement xmlElem, string attrName, object value) =>
            xmlElem.SetAttribute(attrName, ToXmlString(value));

        public static string GetChildAsString(XmlNode parentNode, string childName, string defaultVal = "") =>
            parentNode.SelectSingleNode(childName)?.InnerText ?? defaultVal;

        public static XmlElement AppendElem(XmlElement parentElem, string elemName)
        {
            XmlElement elem = parentElem.OwnerDocument.CreateElement(elemName);
            parentElem.AppendChild(elem);
            return elem;
        }

        public static XmlElement AppendElem(XmlElement parentElem, string elemName, object innerText)
        {
            XmlElement elem = AppendElem(parentElem, elemName);
            elem.InnerText = ToXmlString(innerText);
            return elem;
        }

        private static string ToXmlString(object value) => value is bool b
            ? (b ? "true" : "false")
            : Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
    }
}
