/*
 * Groups events, PLC items, configuration items and component names under one named category with
 * an element type. The name is fixed at construction while the type can change; the four lists are
 * created once, never replaced, and handed out by reference, so callers fill them in place.
 */
using System.Collections.Generic;
using ASSystemDataHelper;
using WAIASDCSUIManager;

namespace WelvaTo
{
    public class Category
    {
        private readonly List<AsEvent> _events = new List<AsEvent>();
        private readonly List<AsPlcItem> _plcItems = new List<AsPlcItem>();
        private readonly List<AsCfgItem> _cfgItems = new List<AsCfgItem>();
        private readonly List<string> _components = new List<string>(); 

        public Category(string name, ElementType type)
        {
            CategoryName = name;
            CategoryType = type;
        }

        public string CategoryName { get; private set; }

        public ElementType CategoryType { get; set; }

        public List<AsEvent> Events
        {
            get { return _events; }
        }

        public List<AsPlcItem> PlcItems
        {
            get { return _plcItems; }
        }

        public List<AsCfgItem> CfgItems
        {
            get { return _cfgItems; }
        }

        public List<string> Components
        {
            get { return _components; }
        }
    }
}
