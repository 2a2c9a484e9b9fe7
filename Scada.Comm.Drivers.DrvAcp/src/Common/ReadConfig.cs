/*
 * Describes one PLC variable to read and the tag it feeds, kept as attributes on a single XML
 * element. LoadFromXml reads the same attribute names that SaveToXml writes, so a saved entry
 * loads back unchanged.
 */
using Scada.Comm.Devices;
using System.Xml;

namespace Scada.Comm.Drivers.DrvAcp.Common
{
    public class ReadConfig
    {
        public bool Active { get; set; }
        public string DisplayName { get; set; }

        public string TagCode { get; set; }
        public string VarName { get; set; }
        public string DataType { get; set; }
        public bool IsArray { get; set; }

        public void LoadFromXml(XmlElement xmlElem)
        {
            // Missing string attributes load as empty strings, while the two boolean attributes
            // fall back to the helper's default.
            Active = ScadaUtils.GetAttrAsBool(xmlElem, "active");
            DisplayName = ScadaUtils.GetAttrAsString(xmlElem, "displayName", "");
            TagCode = ScadaUtils.GetAttrAsString(xmlElem, "tagCode", "");
            VarName = ScadaUtils.GetAttrAsString(xmlElem, "varName", "");
            DataType = ScadaUtils.GetAttrAsString(xmlElem, "dataType", "");
            IsArray = ScadaUtils.GetAttrAsBool(xmlElem, "isArray");
        }

        public void SaveToXml(XmlElement xmlElem)
        {
            ScadaUtils.SetAttribute(xmlElem, "active", Active);
            xmlElem.SetAttribute("displayName", DisplayName);
            xmlElem.SetAttribute("tagCode", TagCode);
            xmlElem.SetAttribute("varName", VarName);
            xmlElem.SetAttribute("dataType", DataType);
            ScadaUtils.SetAttribute(xmlElem, "isArray", IsArray);
        }

    }
}
