/*
 * Keeps a table from text id to localized string and answers lookups through a singleton set in
 * OnEnable. Start fills the table once. In the editor it copies the default texts from the
 * published resource data. Otherwise it downloads the configured localization file and feeds it to
 * an XML parser, whose handler stores each element's text under the element's name. isPending is
 * true only while that download runs.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

[RequireComponent(typeof(Game))]
public class LocalizationMgr : MonoBehaviour
{
    private static LocalizationMgr cInst;
    public static LocalizationMgr Inst { get { return cInst; } }

    /// <summary>
    /// Turns flat XML into dictionary entries:
    /// &lt;strings&gt;&lt;title&gt;Hello&lt;/title&gt;&lt;/strings&gt; adds "title" -&gt; "Hello".
    /// The root element named "strings" is skipped, and a repeated key keeps its first value and
    /// logs a warning.
    /// </summary>
    private class CyteraLocalizationHandler : Mono.Xml.SmallXmlParser.IContentHandler
    {
        private Dictionary<string, string> mDict;
        private string mKey;

        public CyteraLocalizationHandler(Dictionary<string, string> dict) { mDict = dict; mKey = ""; }

        public void OnStartParsing(Mono.Xml.SmallXmlParser parser) { }
        public void OnEndParsing(Mono.Xml.SmallXmlParser parser) { }
        public void OnStartElement(string name, Mono.Xml.SmallXmlParser.IAttrList attrs) { mKey = name; }
        /// <summary>
        /// Clearing the key makes text that follows a closing tag be ignored instead of stored
        /// under the element that just closed.
        /// </summary>
        public void OnEndElement(string name) { mKey = ""; }
        public void OnChars(string s)
        {
            if (mKey.Length > 0 && mKey != "strings")
            {
                if (mDict.ContainsKey(mKey))
                {
                    Debug.LogWarning("Duplicate Text Key Warning: " + mKey);
                }
                else
                {
                    mDict.Add(mKey, s);
                }
            }
        }
        public void OnIgnorableWhitespace(string s) { }
        public void OnProcessingInstruction(string name, string text) { }
    }

    /// <summary>
    /// Created only in Start, so every accessor below needs Start to have run first.
    /// </summary>
    private Dictionary<string, string> mLocalizationData;
    [System.NonSerialized] public bool isPending; // TRUE while still loading

    public string this[string id]
    {
        get
        {
            // A missing id gives null rather than throwing.
            if (mLocalizationData.ContainsKey(id)) return mLocalizationData[id];
            return null;
        }
    }

    public bool HasEntry(string id) { return mLocalizationData.ContainsKey(id); }

    /// <summary>
    /// Unlike AddEntry, this never overwrites an existing value.
    /// </summary>
    public void SetDefault(string key, string value)
    {
        if (!mLocalizationData.ContainsKey(key))
            mLocalizationData.Add(key, value);
    }

    public void AddEntry(string key, string val)
    {
        mLocalizationData[key] = val;
    }

    public void RemoveEntry(string key)
    {
        mLocalizationData.Remove(key);
    }

    void OnEnable()
    {
        cInst = this;
    }

    IEnumerator Start()
    {
        DontDestroyOnLoad(this);
        mLocalizationData = new Dictionary<string, string>();
        if (Application.isEditor)
        {
            foreach (PublishData.LocalizedText txt in ResourceMgr.Inst.publishData.localizedText)
            {
                mLocalizationData[txt.id] = txt.defaultText;
            }
        }
        else
        {
            isPending = true;
            yield return null;
            WWW www = new WWW(PathUtil.ToURL(Game.Inst.localizationFileName));
            yield return www;
            isPending = false;
            // On a failed download the table stays empty and every lookup returns null.
            if (www.error != null)
            {
                www.Dispose();
                yield break;
            }
            Mono.Xml.SmallXmlParser parser = new Mono.Xml.SmallXmlParser();
            parser.Parse(new StringReader(www.data), new CyteraLocalizationHandler(mLocalizationData));
            www.Dispose();
        }
    }
}
