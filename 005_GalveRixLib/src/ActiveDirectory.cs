using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace GalveRixLib
{
    /// <summary>
    /// The ActiveDirectoryGroupInfo class holds three different properties for each 
    /// active directory group.
    /// </summary>
    public class ActiveDirectoryGroupInfo
    {
        /// <summary>
        /// Version number of this class's data layout.
        /// </summary>
        const int classVersion = 2;

        private string distinguishedName;
        private string name;
        private string objectGUID;
        private bool selected;

        /// <summary>
        /// Constructor initiating an ActiveDirectoryGroupInfo object.
        /// </summary>
        public ActiveDirectoryGroupInfo()
        {
            DisplayName = "";
            DistinguishedName = "";
            ObjectGUID = "";
            Selected = false;
        }

        /// <summary>
        /// Constructor creating an ActiveDirectoryGroupInfo object.
        /// </summary>
        /// <param name="name">The display name of the object.</param>
        /// <param name="distinguishedName">The distinguished name of the object.</param>
        /// <param name="selected">Indicates if the entry has been selected.</param>
        public ActiveDirectoryGroupInfo(string name, string distinguishedName, bool selected)
        {
            DisplayName = name;
            DistinguishedName = distinguishedName;
            ObjectGUID = "";
            Selected = selected;
        }

        /// <summary>
        /// Constructor creating an ActiveDirectoryGroupInfo object.
        /// </summary>
        /// <param name="name">The display name of the object.</param>
        /// <param name="distinguishedName">The distinguished name of the object.</param>
        /// <param name="objectGUID">The globally unique identifier of the object.</param>
        /// <param name="selected">Indicates if the entry has been selected.</param>
        public ActiveDirectoryGroupInfo(string name, string distinguishedName, string objectGUID, bool selected) :
            this(name, distinguishedName, selected)
        {
            ObjectGUID = objectGUID;
        }

        /// <summary>
        /// The display name of the ActiveDirectoryGroupInfo.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// The distinguished name of the ActiveDirectoryGroupInfo.
        /// </summary>
        public string DistinguishedName
        {
            get
            {
                return distinguishedName;
            }
            set
            {
                distinguishedName = value;
            }
        }

        /// <summary>
        /// The globally unique ID of the ActiveDirectoryGroupInfo.
        /// </summary>
        public string ObjectGUID
        {
            get
            {
                return objectGUID;
            }
            // A null GUID is stored as the text "null", so ObjectGUID never returns null.
            set
            {
                objectGUID = value != null ? value : "null";
            }
        }

        /// <summary>
        /// Indciates if the ActiveDirectoryGroupInfo has been selected.
        /// </summary>
        public bool Selected
        {
            get
            {
                return selected;
            }
            set
            {
                selected = value;
            }
        }

        /// <summary>
        /// Creates an ActiveDirectoryGroupInfo object from its XML description.
        /// </summary>
        /// <param name="xmlRepresentation">String holding the XML description.</param>
        /// <returns>True if the object was successfully created, false if not.</returns>
        public bool FromXml(string xmlRepresentation)
        {
            // Any missing attribute throws inside the try and makes this return false, leaving
            // fields already set by earlier lines changed.
            try
            {
                XmlDocument doc = XMLFactory.CreateDocumentFromString(xmlRepresentation, 1);
                DisplayName = doc.FirstChild.Attributes["Name"].InnerText;
                DistinguishedName = doc.FirstChild.Attributes["DistinguishedName"].InnerText;
                ObjectGUID = doc.FirstChild.Attributes["ObjectGUID"].InnerText;
                // Only the exact lowercase text "true" selects the entry; anything else counts as
                // not selected.
                Selected = doc.FirstChild.Attributes["Selected"].InnerText == "true" ? true : false;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Creates an XML string that holds the class information.
        /// </summary>
        /// <returns>Returns the XML string. If an exception occures, this string is empty ("").</returns>
        public string ToXml()
        {
            // ToXml writes Selected as "true" or "false" so FromXml can read it back.
            try
            {
                List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();
                attributes.Add(new KeyValuePair<string, string>("Name", DisplayName));
                attributes.Add(new KeyValuePair<string, string>("DistinguishedName", DistinguishedName));
                attributes.Add(new KeyValuePair<string, string>("ObjectGUID", ObjectGUID));
                attributes.Add(new KeyValuePair<string, string>("Selected", (Selected == true ? "true" : "false")));
                return XMLFactory.CreateDocumentWithRootNode("ActiveDirectoryGroupInfo", attributes, 1).OuterXml;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }

    /// <summary>
    /// Encapsulates user information.
    /// </summary>
    /// 
    public class ActiveDirectoryUserInfo
    {
        private List<string> assignedGroupDistNames;
        private bool isActive;
        private Dictionary<string, string> properties;

        /// <summary>
        /// Constructor creating a new object of from the ActiveDirectoryUserInfo class.
        /// </summary>
        public ActiveDirectoryUserInfo()
        {
            IsActive = false;
            properties = new Dictionary<string, string>();
            assignedGroupDistNames = new List<string>();
        }

        /// <summary>
        /// Holds the default LDAP properties, that are asigned to the user object.
        /// </summary>
        public Dictionary<string, string> Properties
        {
            get
            {
                return properties;
            }
            set
            {
                properties = value;
            }
        }

        /// <summary>
        /// Indicates whether the user is active or not.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return isActive;
            }
            set
            {
                isActive = value;
            }
        }

        /// <summary>
        /// Holds all groups that the user is assigned to.
        /// </summary>
        public List<string> AssignedGroups
        {
            get
            {
                return assignedGroupDistNames;
            }
            // The setter accepts null, so AssignedGroups can be null after assignment.
            set
            {
                assignedGroupDistNames = value;
            }
        }
    }
}
