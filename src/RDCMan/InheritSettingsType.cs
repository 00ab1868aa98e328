using System.Windows.Forms;
using System.Xml;
using System.Security.Cryptography;

namespace RDCMan
{
    /// <summary>
    /// Where a setting gets its value: by default from the parent, or from a named group.
    /// </summary>
    public struct InheritSettingsType
    {
        public string Description;
        public InheritType Kind;
        public string GroupName;

        public InheritSettingsType(string description)
        {
            Description = description;
            Kind = InheritType.FromParent;
            GroupName = null;
        }

        /// <summary>
        /// Writes the "inherit" attribute onto the current element, so it must be called before any
        /// child content is written.
        /// </summary>
        public void WriteXml(XmlTextWriter tw)
        {
            tw.WriteAttributeString("inherit", Kind.ToString());
            if (Kind == InheritType.FromGroup)
            {
                // Since FromGroup is kind of insignificant, use a child element
                // to make the XML easier to read.
                //
                tw.WriteStartElement("groupName");
                // Only written for FromGroup, so GroupName matters only for that kind.
                tw.WriteString(GroupName);
                tw.WriteEndElement();
            }
        }
    }
}
