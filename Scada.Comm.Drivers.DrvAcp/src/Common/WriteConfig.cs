/*
 * Describes one PLC variable written through a command with a number and a code, kept as
 * attributes on one XML element. Save and load use the same attribute names, so a saved entry
 * reads back as it was.
 */
using System.Xml;

namespace Scada.Comm.Drivers.DrvAcp.Common
{
    public class WriteConfig
    {
        public string DisplayName { get; set; }
        public int CmdNum { get; set; }
        public string CmdCode { get; set; }
        public string VarName { get; set; }
        public string DataType { get; set; }
        public bool IsArray { get; set; }

        public void LoadFromXml(XmlElement xmlElem)
        {
            DisplayName = ScadaUtils.GetAttrAsString(xmlElem, "displayName", "");
            // A missing cmdNum loads as 0, and missing string attributes load as empty strings.
            CmdNum = ScadaUtils.GetAttrAsInt(xmlElem, "cmdNum", 0);
            CmdCode = ScadaUtils.GetAttrAsString(xmlElem, "cmdCode", "");
            VarName = ScadaUtils.GetAttrAsString(xmlElem, "varName", "");
            DataType = ScadaUtils.GetAttrAsString(xmlElem, "dataType", "");
            IsArray = ScadaUtils.GetAttrAsBool(xmlElem, "isArray");
        }

        public void SaveToXml(XmlElement xmlElem)
        {
            xmlElem.SetAttribute("displayName", DisplayName);
            ScadaUtils.SetAttribute(xmlElem, "cmdNum", CmdNum);
            xmlElem.SetAttribute("cmdCode", CmdCode);
            xmlElem.SetAttribute("varName", VarName);
            xmlElem.SetAttribute("dataType", DataType);
            ScadaUtils.SetAttribute(xmlElem, "isArray", IsArray);
        }
    }
}
