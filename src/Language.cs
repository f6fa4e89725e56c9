using UnityEngine;
using System.Collections;
using System.Xml;
using System;

[Serializable]
public class Language : MonoBehaviour
{
	[NonSerialized]
	public static bool init = false;
	//nome nella cartella Resources
	[NonSerialized]
	public static TextAsset asset;
	[NonSerialized]
	public static Global global;
	//DOM del documento lingua
	[NonSerialized]
	public static XmlDocument xmlDoc;

	/// <summary>
	/// Every lookup loads the document on first use. Global.global must already be set by
	/// Global.Awake at that point.
	/// </summary>
	public static string localizedText(string key)
	{
		if (!init)
		{
			Init();
			init = true;
		}

		XmlNode node = null;
		XmlNode xRoot = xmlDoc.DocumentElement;

		// The language enum is concatenated as its name. The path tries the loaded scene name
		// first and then Levels.currentLevelName.
		string pathStr = "descendant::language[@type='" + global.language + "']/level[@name='" + Application.loadedLevelName + "']/text[@name='" + key + "']";
		node = xRoot .SelectSingleNode (pathStr);
		if (node == null)
		{
			pathStr = "descendant::language[@type='" + global.language + "']/level[@name='" + Levels.currentLevelName + "']/text[@name='" + key + "']";
			node = xRoot .SelectSingleNode (pathStr);
			if (node == null)
			{
				// A missing translation shows the key itself rather than an empty string.
				return key;
			}
		}
		return node.InnerText;
	}
	
	public static string localizedGlobalText(string key)
	{
		if (!init)
		{
			Init();
			init = true;
		}
		XmlNode node = null;
		XmlNode xRoot = xmlDoc.DocumentElement;
		//the new path 
		string pathStr = "descendant::language[@type='" + global.language + "']/global/text[@name='" + key + "']";
		node = xRoot .SelectSingleNode (pathStr);

		if (node != null)
		{
			return node.InnerText;
		}
		//return empty string
		return string.Empty;
	}
	public static string localizedMsgText(string key, string component)
	{
		if (!init)
		{
			Init();
			init = true;
		}

		XmlNode node = null;
		XmlNode xRoot = xmlDoc.DocumentElement;

		// component is appended as a child path under the msg element.
		string pathStr = "descendant::language[@type='" + global.language + "']/msg[@name='" + key + "']/" + component;
		node = xRoot .SelectSingleNode (pathStr);
		if (node != null)
		{
			return node.InnerText;
		}
		
		return string.Empty;
	}

	public static UnityScript.Lang.Array textList()
	{
		UnityScript.Lang.Array temp = new UnityScript.Lang.Array();

		if (!init)
		{
			Init();
			init = true;
		}
		//our node list of text tags
		XmlNodeList nodeList = null;

		//get the DOM document
		XmlNode xRoot = xmlDoc.DocumentElement;
		//a path to all text nodes
		string pathStr = "descendant::language[@type='" + global.language + "']/level[@name='" + Application.loadedLevelName + "']/text";

		nodeList = xRoot .SelectNodes (pathStr);

		//if non ci stanno le cazzo di stringhe
		if (nodeList == null)
		{
			return null;
		}
		else {
			//scorro i nodi e aggiungo ad un Array i loro nomi
			foreach (XmlNode node in nodeList)
			{
				// Every text element must carry a name attribute; otherwise the lookup throws.
				temp.Push(node.Attributes["name"].Value);
			}

			return temp;
		}
	}

	public static bool languagePresent (string key)
	{
		if (!init)
		{
			Init();
			init = true;
		}
		XmlNode node = null;
		XmlNode xRoot = xmlDoc.DocumentElement;
		
		// key is compared with the type attribute, which holds SystemLanguage enum names.
		string pathStr = "descendant::language[@type='" + key + "']";
		node = xRoot .SelectSingleNode (pathStr);
		if (node == null)
		{
			return false;
		}
		
		return true;
	}

	public static SystemLanguage nextLanguage ()
	{
		if (!init)
		{
			Init();
			init = true;
		}
		
		XmlNode node = null;
		XmlNode xRoot = xmlDoc.DocumentElement;
		
		string pathStr = "descendant::language[@type='" + global.language + "']/following-sibling::language[1]/@type";
		node = xRoot .SelectSingleNode (pathStr);
		if (node == null)
			return SystemLanguage.English;
		
		//DEVO TROVARE IL SYSTEM LANGUAGE CHE CORRISPONDA A node.InnerText
		// Finds the enum whose name equals the next language's type. English is returned after the
		// last language, or when none matches.
		foreach (SystemLanguage lang in Enum.GetValues(typeof(SystemLanguage)))
		{
				if (lang.ToString() == node.InnerText)
				{
						return lang;
				}
		}
		return SystemLanguage.English;
	}

	public static string languageName ()
	{
		if (!init)
		{
			Init();
			init = true;
		}
		XmlNode node = null;
		XmlNode xRoot = xmlDoc.DocumentElement;
		
		string pathStr = "descendant::language[@type='" + global.language + "']";
		node = xRoot .SelectSingleNode (pathStr);
		
		// Returns the display name stored on the current language's element. It throws if that
		// element or its name attribute is missing.
		return node.Attributes["name"].Value;
	}

	/// <summary>
	/// Loads Resources/Localization as XML and caches Global.global. Callers set the init flag, so
	/// calling Init directly parses the file again.
	/// </summary>
	public static void Init ()
	{
		//load from resources
		asset = (TextAsset) Resources.Load("Localization", typeof(TextAsset));
		
		global = Global.global;
		
		//felice macina dom
		xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(asset.text);
	}

}
