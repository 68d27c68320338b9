// Stand-in for the maker's ASSystemDataHelper library, written from its callers in src/. It reads
// a system extract: the automation server's export of its active components, its events with
// their typed (and nested) fields, and its PLC items with their value types. The stand-in's extract
// is this plain XML form (SystemData/SystemExtract.xml is one):
//   <SystemExtract>
//     <Components><Component Name="..."/></Components>
//     <Events><Event Name="..."><Field Name="..." Type="int|double|bool|char|string|enum|table">
//       <Enum>...</Enum> (enum fields) <Field .../> (table fields)</Field></Event></Events>
//     <PlcItems><PlcItem Name="..." ValueType="..."/></PlcItems>
//   </SystemExtract>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace ASSystemDataHelper
{
    public class AsSystemSnapshot
    {
        public AsSystemSnapshot()
        {
            Events = new List<AsEvent>();
            PlcItems = new List<AsPlcItem>();
            Components = new List<string>();
        }

        public List<AsEvent> Events { get; set; }

        public List<AsPlcItem> PlcItems { get; set; }

        public List<string> Components { get; set; }
    }

    public class AsEvent
    {
        public AsEvent()
        {
            FieldsList = new List<AsEventField>();
        }

        public string EventName { get; set; }

        public List<AsEventField> FieldsList { get; set; }
    }

    public class AsEventField
    {
        public AsEventField()
        {
            Enums = new List<string>();
            Fields = new List<AsEventField>();
        }

        public string FieldName { get; set; }

        public string FieldType { get; set; }

        public List<string> Enums { get; set; }

        /// <summary>
        /// The fields of a table field.
        /// </summary>
        public List<AsEventField> Fields { get; set; }

        /// <summary>
        /// The table field that holds this field; null for a field of the event itself.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public object ParentObject { get; set; }
    }

    public class AsPlcItem
    {
        public string Name { get; set; }

        public string ValueType { get; set; }
    }

    public class AsPlcItemComparer : IComparer<AsPlcItem>
    {
        public int Compare(AsPlcItem x, AsPlcItem y)
        {
            return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
        }
    }

    public static class AsSystemDataHelper
    {
        /// <summary>
        /// True when the file exists and is a system extract.
        /// </summary>
        public static bool IsValid(string fileName)
        {
            return Load(fileName) != null;
        }

        public static List<string> GetActiveComponents(string path)
        {
            XElement root = Load(path);
            if (root == null)
            {
                return new List<string>();
            }
            return root.Elements("Components").Elements("Component").Select(c => (string)c.Attribute("Name")).ToList();
        }

        public static List<AsEvent> GetAllEvents(string path)
        {
            XElement root = Load(path);
            if (root == null)
            {
                return new List<AsEvent>();
            }
            return root.Elements("Events").Elements("Event").Select(e => new AsEvent
            {
                EventName = (string)e.Attribute("Name"),
                FieldsList = ReadFields(e, null)
            }).ToList();
        }

        public static List<AsPlcItem> GetPlcData(string path)
        {
            XElement root = Load(path);
            if (root == null)
            {
                return new List<AsPlcItem>();
            }
            return root.Elements("PlcItems").Elements("PlcItem").Select(p => new AsPlcItem
            {
                Name = (string)p.Attribute("Name"),
                ValueType = (string)p.Attribute("ValueType")
            }).ToList();
        }

        private static List<AsEventField> ReadFields(XElement parent, AsEventField parentField)
        {
            List<AsEventField> fields = new List<AsEventField>();
            foreach (XElement f in parent.Elements("Field"))
            {
                AsEventField field = new AsEventField
                {
                    FieldName = (string)f.Attribute("Name"),
                    FieldType = (string)f.Attribute("Type"),
                    Enums = f.Elements("Enum").Select(v => v.Value).ToList(),
                    ParentObject = parentField
                };
                field.Fields = ReadFields(f, field);
                fields.Add(field);
            }
            return fields;
        }

        private static XElement Load(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            try
            {
                XElement root = XElement.Load(path);
                return root.Name == "SystemExtract" ? root : null;
            }
            catch (XmlException)
            {
                return null;
            }
        }
    }
}
