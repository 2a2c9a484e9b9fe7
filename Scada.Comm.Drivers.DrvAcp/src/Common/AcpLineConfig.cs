/*
 * Keeps a communication line's connection options in its own XML file, named from the driver code
 * and the line number. Loading reads only a ConnectionOptions child of the root and hands it to
 * the options object, which must already exist from SetToDefault. When that element is absent, the
 * default options stay in place.
 */
using System.IO;
using System.Xml;
using Scada.Config;

namespace Scada.Comm.Drivers.DrvAcp.Common
{
    /// <summary>
    /// Представляет конфигурацию линии связи драйвера.
    /// </summary>
    public class AcpLineConfig:ConfigBase
    {
        public ACPConnectionOptions ConnectionOptions { get; set; }
        /// <summary>
        /// Задает настройки по умолчанию.
        /// </summary>
        protected override void SetToDefault()
        {
            ConnectionOptions = new ACPConnectionOptions();
        }

        /// <summary>
        /// Загружает конфигурацию из файла.
        /// </summary>
        protected override void Load(TextReader reader)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(reader);
            XmlElement rootElem = xmlDoc.DocumentElement;
            XmlNode connectionOptionsNode = rootElem.SelectSingleNode("ConnectionOptions");
            if (connectionOptionsNode!=null)
            {
                ConnectionOptions.LoadFromXml(connectionOptionsNode);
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

            // Load does not check the root name, so this name has no effect when the file is read
            // back.
            XmlElement rootElem = xmlDoc.CreateElement("OpcLineConfig");
            xmlDoc.AppendChild(rootElem);

            // connectionOptions
            XmlElement connectionOptionsElem = ScadaUtils.AppendElem(rootElem, "ConnectionOptions");
            ConnectionOptions.SaveToXml(connectionOptionsElem);

            // сохранение файла
            xmlDoc.Save(writer);
        }


        /// <summary>
        /// Получает имя файла конфигурации.
        /// </summary>
        public static string GetFileName(int lineNum)
        {
            return $"{DriverUtils.DriverCode}_line{lineNum:D3}.xml";
        }
    }
}
