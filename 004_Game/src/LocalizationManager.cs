/*
 * Holds one shared key-to-text dictionary built from the inspector's parallel keys and values
 * arrays. The first manager to wake fills it. If GetLocalizationString is asked before any Awake,
 * it builds the dictionary from a manager found in the scene.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class LocalizationManager : MonoBehaviour
{
	#region Xml Tags
	private const string START_ELEMENT = "localization";

	private const string LANGUAGE_ATTRIBUTE = "language";
	#endregion

	#region Data
	//static fields
	static private Dictionary<string, string> texts = null;
	
	//"inspector fields"
	[SerializeField]
	private string language = null;
	
	[SerializeField]
	private string[] keys = null;
	
	[SerializeField]
	private string[] values = null;
	#endregion

	public static string GetLocalizationString(string key)
	{
		if(null == texts)
		{
			LocalizationManager localizationManager = FindObjectOfType(typeof(LocalizationManager)) as LocalizationManager;
			
			localizationManager.RefreshTexts();
		}
		
		// key must not be null, since Dictionary.ContainsKey throws on null; an unknown key
		// returns null.
		if(texts.ContainsKey(key))
			return texts[key];
		else
			return null;
	}
			
	private void RefreshTexts()
	{
		// Entry i of keys pairs with entry i of values, so the lengths must match; a repeated key
		// makes Dictionary.Add throw.
		if(keys.Length != values.Length)
		{
			throw new System.Collections.Generic.KeyNotFoundException("Localizations keys and value have different length! Check localization.");
		}
		
		texts = new System.Collections.Generic.Dictionary<string, string>();
		
		for(int i=0; i<keys.Length; i++)
			texts.Add(keys[i], values[i]);
	}
	
	private void Awake()
	{
		if(null == texts)
		{
			RefreshTexts();
		}
	}
}
