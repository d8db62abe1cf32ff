/*
 * Loads help text from help.xml into numbered pages and hands them out by zero-based index. The
 * constructor reads the file once. Each "title" element starts a new page with a key counting up
 * from 1, and the "item" siblings after it become caption, description and icon entries. GetPage
 * maps a zero-based index to those keys and gives an empty page when the index is past the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml;
using System.Xml.Linq;

namespace DalnoVel.Help
{
    public class HelpItem
    {
        public String Caption { get; set; }
        public String Description { get; set; }
        /// <summary>
        /// Set to the element text with "/Assets/" in front; stays null if the item has no icon
        /// element.
        /// </summary>
        public String Icon { get; set; }
    }

    public class HelpPage
    {
        /// <summary>
        /// The same number as the page's dictionary key in HelpManager, starting at 1.
        /// </summary>
        public int Id;

        public HelpPage() { }

        public HelpPage(String title, List<HelpItem> items)
        {
            Title = title;
            HelpItems = items;
        }

        public String Title { get; set; }
        public List<HelpItem> HelpItems { get; set; }
    }

    public class HelpManager
    {
        private Dictionary<int, HelpPage> HelpPages = new Dictionary<int, HelpPage>();

        public HelpManager(String file)
        {
            // Looked up relative to the current working directory. When the file is missing, the
            // NoHelp resource string is shown and the manager stays empty, so GetPage returns only
            // empty pages.
            if (!File.Exists("help.xml"))
            {
                System.Windows.MessageBox.Show((string)Application.Current.Resources["NoHelp"]);
                return;
            }
            using (XmlReader reader = XmlReader.Create("help.xml"))
            {
                int index = 0;
                while (reader.Read())
                {
                    if (reader.ReadToFollowing("title"))
                    {
                        HelpPage page = new HelpPage();
                        page.Title = reader.ReadElementContentAsString();
                        page.Id = ++index;
                        page.HelpItems = new List<HelpItem>();

                        if (reader.ReadToFollowing("item"))
                        {
                            do
                            {
                                HelpItem item = new HelpItem();
                                // ReadSubtree limits XElement.Load to the current item. Afterwards
                                // the reader sits on that item's end, where ReadToNextSibling can
                                // move on to the next one.
                                XmlReader subtree = reader.ReadSubtree();
                                var xelement = XElement.Load(subtree);
                                var element = xelement.Element("caption");
                                if (element != null)
                                    item.Caption = element.Value;
                                element = xelement.Element("description");
                                if (element != null)
                                    item.Description = element.Value;
                                element = xelement.Element("icon");
                                if (element != null)
                                    item.Icon = "/Assets/" + element.Value;
                                page.HelpItems.Add(item);
                            }
                            while (reader.ReadToNextSibling("item"));
                        }

                        HelpPages.Add(index, page);
                    }
                }
            }
        }

        /// <summary>
        /// With three pages, ids 0 to 2 map to keys 1 to 3, and id 3 returns an empty HelpPage
        /// whose Title and HelpItems are null. A negative id such as -1 looks up key 0 and throws
        /// KeyNotFoundException.
        /// </summary>
        public HelpPage GetPage(int id)
        {
            if (id < HelpPages.Count)
            {
                return HelpPages[++id];
            }
            return new HelpPage();
        }
    }
}
