/*
 * Parses an XML TextAsset into two static lookups, both keyed by each InformationGroup's
 * LanguageName child. XMLData holds the plain values, and XMLDataTranslation holds the per-gallery
 * texts. Other classes read them, for instance the group whose LanguageName is AssetNames, so a
 * reader must be constructed before those reads.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;
public class XMLReader {
    public static Dictionary<string, Dictionary<string, string>> XMLData = new Dictionary<string, Dictionary<string, string>>();
    public static Dictionary<string, Dictionary<string, Dictionary<string, string>>> XMLDataTranslation = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();

    private TextAsset _XMLDocument;

    public XMLReader(TextAsset XMLDocument)
    {
        Debug.Log("Constructor of XMLReader");
        _XMLDocument = XMLDocument;
        Reader();
    }

    void Reader()
    {
        var _xDoc = new XmlDocument();
        // With no resolver, external resources such as DTDs are not fetched while the document
        // loads.
        _xDoc.XmlResolver = null;
        _xDoc.LoadXml(_XMLDocument.text);
        XmlNodeList _infGroupList = _xDoc.GetElementsByTagName("InformationGroup");
        foreach (XmlNode _infGroup in _infGroupList)
        {
            XmlNodeList _infList = _infGroup.ChildNodes;
            Dictionary<string, string> _groupData = new Dictionary<string, string>();
            Dictionary<string, Dictionary<string, string>> _groupTranslations = new Dictionary<string, Dictionary<string, string>>();
            foreach (XmlNode _inf in _infList)
            {
                // A child with gallery_id holds named entries and becomes a nested map under that
                // id. A child with gallery_id_c is stored under that attribute's value, and any
                // other child is stored under its element name.
                if (_inf.Attributes["gallery_id"] != null)
                {
                    var _galleryContent = _inf.ChildNodes;
                    Dictionary<string, string> _galleryContentData = new Dictionary<string, string>();
                    foreach (XmlNode _galleryContentInf in _galleryContent)
                    {
                        _galleryContentData.Add(_galleryContentInf.Attributes["name"].Value, _galleryContentInf.InnerText);
                    }
                    _groupTranslations.Add(_inf.Attributes["gallery_id"].Value, _galleryContentData);
                }
                else if (_inf.Attributes["gallery_id_c"] != null)
                {
                    _groupData.Add(_inf.Attributes["gallery_id_c"].Value, _inf.InnerText);
                }
                else
                {
                    _groupData.Add(_inf.Name, _inf.InnerText);
                }
            }
            // A group without LanguageName throws KeyNotFoundException. A repeated LanguageName
            // throws ArgumentException, and so does parsing the same document twice, because the
            // dictionaries are static.
            XMLData.Add(_groupData["LanguageName"], _groupData);
            XMLDataTranslation.Add(_groupData["LanguageName"], _groupTranslations);
        }
    }
}
