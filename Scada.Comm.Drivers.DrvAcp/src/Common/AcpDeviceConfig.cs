/*
 * Loads and saves a device's read and write variable lists as one XML document, with Reads and
 * Writes sections holding Read and Write elements. Each item parses and writes its own attributes
 * through ReadConfig and WriteConfig. Load appends to the lists rather than creating them, so it
 * relies on SetToDefault having made both empty lists first.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Scada.Comm.Devices;

namespace Scada.Comm.Drivers.DrvAcp.Common
{
    /// <summary>
    /// 驱动设备的配置
    /// </summary>
    public class AcpDeviceConfig : DeviceConfigBase
    {
        /// <summary>
        /// 设备信号
        /// </summary>
        public List<ReadConfig> ReadConfigs { get; set; }

        public List<WriteConfig> WriteConfigs { get; set; }

        /// <summary>
        /// 获取设备配置的文件名
        /// </summary>
        public static string GetFileName(int deviceNum)
        {
            // The name is built by the shared base helper from the driver code and the device
            // number.
            return DeviceConfigBase.GetFileName(DriverUtils.DriverCode, deviceNum);
        }

        /// <summary>
        /// 设置配置文件保存的默认内容
        /// </summary>
        protected override void SetToDefault()
        {
            ReadConfigs = new List<ReadConfig>();
            this.WriteConfigs = new List<WriteConfig>();
        }

        /// <summary>
        /// 从文件中加载配置
        /// </summary>
        protected override void Load(TextReader reader)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(reader);
            XmlElement rootElem = xmlDoc.DocumentElement;

            // reads
            XmlNode readsNode = rootElem.SelectSingleNode("Reads");
            // A missing Reads section leaves the read list as it was instead of failing.
            if (readsNode != null)
            {
                // Only direct child elements named Read are picked up; any other children of Reads
                // are skipped.
                foreach (XmlElement readElem in readsNode.SelectNodes("Read"))
                {
                    ReadConfig readConfig = new ReadConfig();
                    readConfig.LoadFromXml(readElem);
                    ReadConfigs.Add(readConfig);
                }
            }

            // writes
            XmlNode writesNode = rootElem.SelectSingleNode("Writes");
            // As with reads, a missing Writes section just leaves the write list empty.
            if (writesNode != null)
            {
                foreach (XmlElement writeElem in writesNode.SelectNodes("Write"))
                {
                    WriteConfig writeConfig = new WriteConfig();
                    writeConfig.LoadFromXml(writeElem);
                    this.WriteConfigs.Add(writeConfig);
                }
            }
        }
        /// <summary>
        /// Сохраняет конфигурацию в файле.
        /// </summary>
        protected override void Save(TextWriter writer)
        {
            // сформирование документа
            XmlDocument xmlDoc = new XmlDocument();
            XmlDeclaration xmlDecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
            xmlDoc.AppendChild(xmlDecl);

            // Load never checks the root element's name, so only the Reads and Writes children
            // matter when reading back.
            XmlElement rootElem = xmlDoc.CreateElement("AcpDeviceConfig");
            xmlDoc.AppendChild(rootElem);

            // reads
            XmlElement readsElem = ScadaUtils.AppendElem(rootElem, "Reads");
            // Both sections are created before either is filled, so a saved file always has Reads
            // and then Writes, even when a list is empty; Load finds them by name in any order.
            XmlElement writesElem = ScadaUtils.AppendElem(rootElem, "Writes");

            foreach (var item in ReadConfigs)
            {
                XmlElement readElem = ScadaUtils.AppendElem(readsElem, "Read");
                item.SaveToXml(readElem);
            }

            // writes
            foreach (WriteConfig item in this.WriteConfigs)
            {
                XmlElement writeElem = ScadaUtils.AppendElem(writesElem, "Write");
                item.SaveToXml(writeElem);
            }

            // сохранение файла
            xmlDoc.Save(writer);
        }

    }
}
