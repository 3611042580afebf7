/*
 * Keeps the connection settings in public static fields with built-in defaults and stores them in
 * an XML file next to the executing assembly. Save writes each stored field as an attribute of one
 * Port element under a Settings root. Read copies those attributes back, parsing the text that
 * ToString produced with the matching Parse or Convert call. Both methods swallow every exception,
 * so a failed save or load gives no signal and leaves the fields as they were at that moment.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Xml;

namespace BelriZa.Core
{
    static public class Settings
    {
        /// <summary>
        /// Save does not write IsFactory and Read does not restore it, so every run starts with
        /// false until other code sets it.
        /// </summary>
        static public bool IsFactory = false; // для отображения ошибок ODX
        static public bool TCP_Paranoid = false; // параноидальная проверка TCP сообщения (анализ изначальных параметров запроса)
        /// <summary>
        /// Save stores the member name, for example RS_485, and Read parses it back with
        /// Enum.Parse, so renaming a member makes older files stop loading at that attribute.
        /// </summary>
        public enum Interfaces { RS_485, Ethernet}
        //-------------------------------------------------------------------
        static public Interfaces Interface = Interfaces.RS_485;
        // TCP/IP
        static public string TCP_IP = "192.168.1.203";
        static public int    TCP_Port = 502;
        // RS485
        static public byte      Addres   = 0x01;
        static public int       BaudRate = 115200;
        static public StopBits  StopBits = StopBits.One;
        static public Parity    Parity   = Parity.None;
        static public string    PortName = "COM5";
        // common parameters
        static public int       Interval = 1000; // 1 sec
        static public int       TimeOut  = 250;
        static public int       Replaces = 5;
        //-------------------------------------------------------------------
        static public string SettingsFile = "Settings.xml";

        /// <summary>
        /// FileXML must be the document that owns elem, because SetAttributeNode rejects an
        /// attribute created by another document; a repeated name replaces the earlier attribute,
        /// so only the last value stays.
        /// </summary>
        static public void CreateAttributeForElement(ref XmlElement elem, XmlDocument FileXML,string attrName, string attrVal)
        {
            //Заводим аттрибут указанного имени и значения для данного элемента
            XmlAttribute attr = FileXML.CreateAttribute(attrName);
            attr.Value = attrVal;
            elem.SetAttributeNode(attr);
        }

        static public void Save()
        {
            // The document is rebuilt on each call and replaces the whole file, and any failure,
            // such as a folder without write access, ends in the empty catch.
            try
            {
                XmlDocument SettingsXML = new XmlDocument();
                XmlElement PackElement = SettingsXML.CreateElement("Settings");
                XmlElement nextElem = null;
                //-------------------------------------------------
                nextElem = SettingsXML.CreateElement("Port");
                CreateAttributeForElement(ref nextElem, SettingsXML, "Interface", Interface.ToString());
                CreateAttributeForElement(ref nextElem, SettingsXML, "Addres", Addres.ToString());
                CreateAttributeForElement(ref nextElem, SettingsXML, "BaudRate", BaudRate.ToString());
                CreateAttributeForElement(ref nextElem, SettingsXML, "StopBits", StopBits.ToString());
                CreateAttributeForElement(ref nextElem, SettingsXML, "Parity", Parity.ToString());
                CreateAttributeForElement(ref nextElem, SettingsXML, "PortName", PortName);
                CreateAttributeForElement(ref nextElem, SettingsXML, "Interval", Interval.ToString());
                CreateAttributeForElement(ref nextElem, SettingsXML, "TimeOut", TimeOut.ToString());
                CreateAttributeForElement(ref nextElem, SettingsXML, "Replaces", Replaces.ToString());
                CreateAttributeForElement(ref nextElem, SettingsXML, "TCP_IP", TCP_IP);
                CreateAttributeForElement(ref nextElem, SettingsXML, "TCP_Port", TCP_Port.ToString());
                CreateAttributeForElement(ref nextElem, SettingsXML, "TCP_Paranoid", TCP_Paranoid.ToString());

                PackElement.AppendChild(nextElem);
                //-------------------------------------------------
                SettingsXML.AppendChild(PackElement);
                //-------------------------------------------------
                FileInfo FileDict = new FileInfo(Assembly.GetExecutingAssembly().Location);
                //-------------------------------------------------
                SettingsXML.Save(FileDict.DirectoryName + "\\" + SettingsFile);
            }
            catch { }
        }

        /// <summary>
        /// Attributes are applied one at a time in file order. The first value that fails to parse
        /// leaves the loop through the catch, so the fields before it take the file's values and
        /// the rest keep their current ones. Missing attributes and unknown names leave their
        /// fields unchanged.
        /// </summary>
        static public void Read()
        {
            try
            {
                // The path is the assembly's folder joined with a backslash and SettingsFile, the
                // same file Save writes, so a missing file keeps every current value.
                FileInfo FileDict = new FileInfo(Assembly.GetExecutingAssembly().Location);
                if (!File.Exists(FileDict.DirectoryName + "\\" + SettingsFile))
                    return;
                //***********************************************************************
                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(FileDict.DirectoryName + "\\" + SettingsFile);
                // Only the root's first child is read. If the root has no child, or that child is
                // not an element, the loop gets no attribute collection and the catch ends the
                // load with nothing changed.
                XmlNode xRoot = xDoc.DocumentElement;
                //-------------------------------------------
                foreach (XmlAttribute attr in xRoot.ChildNodes[0].Attributes)
                {
                    switch (attr.Name)
                    {
                        case "Interface":
                            Interface = (Interfaces)Enum.Parse(typeof(Interfaces), attr.Value);
                            break;
                        case "Addres":
                            // Convert.ToByte rejects values above 255, for example "300", which
                            // stops the remaining attributes from loading.
                            Addres = Convert.ToByte(attr.Value);
                            break;
                        case "BaudRate":
                            BaudRate = Convert.ToInt32(attr.Value);
                            break;
                        case "StopBits":
                            StopBits = (StopBits)Enum.Parse(typeof(StopBits), attr.Value);
                            break;
                        case "Parity":
                            Parity = (Parity)Enum.Parse(typeof(Parity), attr.Value);
                            break;
                        case "PortName":
                            PortName = attr.Value;
                            break;
                        case "Interval":
                            Interval = Convert.ToInt32(attr.Value);
                            break;
                        case "TimeOut":
                            TimeOut = Convert.ToInt32(attr.Value);
                            break;
                        case "Replaces":
                            Replaces = Convert.ToInt32(attr.Value);
                            break;
                        case "TCP_IP":
                            TCP_IP = attr.Value;
                            break;
                        case "TCP_Port":
                            TCP_Port = Convert.ToInt32(attr.Value);
                            break;
                        case "TCP_Paranoid":
                            // Convert.ToBoolean accepts the "True" or "False" text that Save
                            // writes.
                            TCP_Paranoid = Convert.ToBoolean(attr.Value);
                            break;
                    }
                }
            }
            catch { }
        }
    }
}
