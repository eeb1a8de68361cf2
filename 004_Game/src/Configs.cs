/*
 * Stores the game's config texts (base, instance, area and event configs, plus localizations
 * paired with language names) in one cached container that is saved to configs.json under the
 * persistent data path. The container is filled either from a server ConfigsUpdate packet or from
 * local arrays, which are first stripped of whitespace. Building it also computes a SHA-1 hex
 * digest for each config string and one digest over all of them. Every public getter goes through
 * GetContainer, which uses the in-memory container, then the saved file, then an empty container.
 * Only the packet overload of Set raises OnReload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Protocol.Common;
using UnityEngine;

using Local;
using Object = UnityEngine.Object;
using Game.Settings;

public static class Configs
{
    /// <summary>
    /// Starts as an empty lambda, so OnReload() can be invoked with no subscribers without a null
    /// check.
    /// </summary>
    public static event Action OnReload = () => { };

    public static bool IsEmpty
    {
        get
        {
            // Events only has to be non-null, while every other array must also have at least one
            // entry. Reading this property loads the container, and the parameterless Container
            // leaves all arrays null, so it reports true when no saved file exists.
            var isEmpty = BaseConfigs == null || BaseConfigs.Length < 1 || Area == null || Area.Length < 1 || Instances == null || Instances.Length < 1 || Localizations == null || Localizations.Length < 1 || Languages == null || Languages.Length < 1 || Events == null;
            return isEmpty;
        }
    }

    /// <summary>
    /// Stays null until Set runs or a getter loads it. After that it is never cleared.
    /// </summary>
    private static Container container = null;

    /// <summary>
    /// The object that gets serialized to configs.json and deserialized from it.
    /// </summary>
    private sealed class Container
    {
        public string[] configs;
        public string[] instances;
        public string[] area;
        public string[] localizations;
        public string[] languages;
        public string[] events;
        public string[] configsHashes;
        public string allConfigsHash;

        /// <summary>
        /// Leaves every field null. GetContainer uses it when no saved file exists.
        /// </summary>
        public Container ()
    {

    }

        public Container(ConfigsUpdate packet)
        {
            configs = packet.BaseConfigs;
            instances = packet.InstancesConfigs;
            area = packet.AreaConfigs;

            var languages_ = new List<string>();
            var localizations_ = new List<string>();

            // Keeps the two arrays index-aligned: languages[i] names the language of
            // localizations[i].
            foreach (var l in packet.Localizations)
            {
                languages_.Add(l.Language);
                localizations_.Add(l.Content);
            }

            localizations = localizations_.ToArray();
            languages = languages_.ToArray();
            events = packet.EventsConfigs;

            // Language names are not hashed. The digest list covers configs, instances, area,
            // localizations and events.
            var temp = new List<string>();
            temp.AddRange(configs);
            temp.AddRange(instances);
            temp.AddRange(area);
            temp.AddRange(localizations);
            temp.AddRange(events);

            // UTF-8 without a byte-order mark, so each digest depends only on the text.
            var sha = new UTF8Encoding(false);

            for (var i = 0; i < temp.Count; i++)
            {
                temp[i] = SHA.SHA1HexString(sha.GetBytes(temp[i]));    
            }
            // Sorting makes both results independent of order. For example, swapping two base
            // configs gives the same allConfigsHash. The sorted configsHashes no longer line up
            // with their source strings.
            temp.Sort();

            var res = new StringBuilder();

            for (var i = 0; i < temp.Count; i++)
            {
                res.Append(temp[i]);
            }

            configsHashes = temp.ToArray();
            // Hashes the sorted hex digests joined with no separator.
            allConfigsHash = SHA.SHA1HexString(sha.GetBytes(res.ToString()));
        }
    }

    private static string DownloadedConfigsPath
    {
        get { return Application.persistentDataPath + "/configs.json"; }
    }

    public static string[] ConfigsHashes
    {
        get
        {
            return GetContainer().configsHashes;
        }
    }

    public static string AllConfigsHash
    {
        get
        {
            return GetContainer().allConfigsHash;
        }
    }

    public static string[] BaseConfigs
    {
        get { return GetContainer().configs; }
    }

    public static string[] Area
    {
        get { return GetContainer().area; }
    }

    public static string[] Instances
    {
        get { return GetContainer().instances; }
    }

    public static string[] Localizations
    {
        get { return GetContainer().localizations; }
    }

    public static string[] Languages
    {
        get { return GetContainer().languages; }
    }

    public static string[] Events
    {
        get { return GetContainer().events; }
    }

    public static void Set(ConfigsUpdate packet)
    {
        Debug.Log("Received new configs from server");
        // The container is replaced before the file write. If the write throws, memory already
        // holds the new configs and OnReload is not raised.
        File.WriteAllText(DownloadedConfigsPath, Local.Manager.Serialize(container = new Container(packet)), Encoding.UTF8);
        Debug.Log("New configs was saved to " + DownloadedConfigsPath);
        OnReload();
    }

    public static void DeleteDownloadedConfigs()
    {
        try
        {
            // Only the file is removed. The cached container stays in memory, so getters keep
            // returning the old data until Set runs again. Exceptions other than IOException
            // propagate.
            File.Delete(DownloadedConfigsPath);
        }
        catch (IOException e)
        {
            Debug.LogWarningF("Exception: {0}", e.Message);
        }
    }

    /// <summary>
    /// The input arrays are stripped in place, so callers see their own arrays modified. The loop
    /// indexes localizations by languages.Length, so localizations must have at least that many
    /// entries, and any extras are dropped. This overload does not raise OnReload.
    /// </summary>
    public static void Set(
        string[] baseConfigs, 
        string[] instancesConfigs, 
        string[] areaConfigs, 
        string[] eventConfigs, 
        string[] localizations, 
        string[] languages)
    {
        RemoveWhiteSpacesJson(baseConfigs);
        RemoveWhiteSpacesJson(instancesConfigs);
        RemoveWhiteSpacesJson(areaConfigs);
        RemoveWhiteSpacesJson(eventConfigs);
        RemoveWhiteSpacesXML(localizations);
        
        var locals = new List<ConfigsUpdate.Localization>();

        for(int i = 0; i < languages.Length; i++)
        {
            locals.Add(new ConfigsUpdate.Localization(languages[i], localizations[i]));
        }

        container = new Container(new ConfigsUpdate(string.Empty, baseConfigs, instancesConfigs, areaConfigs, eventConfigs, locals.ToArray()));

        // The serialized container is stripped once more before it is written.
        File.WriteAllText(
            DownloadedConfigsPath,
            RemoveWhiteSpacesJson(Local.Manager.Serialize(container)),
            Encoding.UTF8);

        Debug.Log("Client configs was saved to " + DownloadedConfigsPath);
    }

    private static Container GetContainer()
    {
        var result = container;

        if (result == null)
        {
            if (File.Exists(DownloadedConfigsPath))
            {
                // The loaded result is cached, so later changes to the file are not re-read.
                result = Local.Manager.Deserialize<Container>(File.ReadAllText(DownloadedConfigsPath, Encoding.UTF8));
                container = result;
            }
            else
            {
                result = new Container();
                container = result;
            }
        }

        return result;
    }

    /// <summary>
    /// Matches the type name wrapped in double quotes anywhere in the text, so it catches it as a
    /// key or as a value. For example, type Hero matches any config containing "Hero".
    /// </summary>
    private static string[] FindConfigs(string type, string[] baseConfigs)
    {
        var list = new List<string>(baseConfigs.Length);

        foreach (var e in baseConfigs)
        {
            if (e.Contains(@"""" + type + @""""))
                list.Add(e);
        }

        return list.ToArray();
    }

    /// <summary>
    /// The complement of FindConfigs: keeps only configs that contain none of the quoted exclude
    /// names.
    /// </summary>
    private static string[] FindOtherConfigs(string[] exclude, string[] baseConfigs)
    {
        var list = new List<string>(baseConfigs.Length);

        foreach (var e in baseConfigs)
        {
            var add = true;
            foreach (string t in exclude)
            {
                if (e.Contains(@"""" + t + @""""))
                {
                    add = false;
                    break;
                }
            }

            if (add)
                list.Add(e);
        }

        return list.ToArray();
    }

    /// <summary>
    /// Drops spaces, tabs and newlines outside string literals. Carriage returns are kept.
    /// </summary>
    private static string RemoveWhiteSpacesJson(string json)
    {
        var res = new StringBuilder(json.Length);
        var inString = false;
        var wasSlash = false;

        for (int i = 0, n = json.Length; i < n; i++)
        {
            var x = json[i];
            if (inString)
            {
                res.Append(x);

                if (x == '"' && !wasSlash)
                    inString = false;
            }
            else
            {
                if (x != '\t' && x != '\n' && x != ' ')
                    res.Append(x);

                if (x == '"' && !wasSlash)
                    inString = true;
            }

            // A backslash escapes the next character only if it is not itself escaped. For "a\\",
            // the second backslash resets wasSlash, so the following quote closes the string.
            wasSlash = x == '\\' && !wasSlash;
        }

        return res.ToString();
    }

    /// <summary>
    /// Rewrites each element in place.
    /// </summary>
    private static void RemoveWhiteSpacesJson (string[] json)
    {
        for (int i = 0, l = json.Length; i < l; i++)
        {
            json[i] = RemoveWhiteSpacesJson(json[i]);
        }
    }

    /// <summary>
    /// Keeps tags and quoted attribute values exactly as written. A text run between tags is kept
    /// verbatim, surrounding spaces included, only if it has some non-whitespace; otherwise it is
    /// dropped. Text after the last tag is never flushed, because text is only emitted when a
    /// '&lt;' arrives.
    /// </summary>
    private static string RemoveWhiteSpacesXML(string xml)
    {
        var res = new StringBuilder(xml.Length);

        var inString = false;
        var wasSlash = false;

        var wasTag = false;
        var text = new StringBuilder();

        try
        {
            // The raw XML is written to lockit.xml before stripping. Each call overwrites the
            // file, so after the array overload it holds the last localization. A write failure is
            // only logged.
            using (var fs = new FileStream(Path.Combine(Application.persistentDataPath, "lockit.xml"), FileMode.Create, FileAccess.Write))
            {
                using (var bw = new BinaryWriter(fs, new UTF8Encoding(false)))
                {
                    bw.Write(xml);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning(string.Format("[NotificationsTexturesController](SaveImageOnDisk): Exception at image save on disk: {0}", ex.Message));
        }

        for (int i = 0, n = xml.Length; i < n; i++)
        {
            var x = xml[i];
            if (inString)
            {
                res.Append(x);
                if (x == '"' && !wasSlash)
                    inString = false;
            }
            else
            {
                if (wasTag)
                {
                    res.Append(x);
                    
                    if (x == '>')
                    {
                        wasTag = false;
                    }
                    else if (x == '"' && !wasSlash)
                    {
                        inString = true;
                    }
                }
                else if (x == '<')
                {
                    // For example, "<a>  </a>" becomes "<a></a>", while "<a> hi </a>" is kept
                    // unchanged.
                    if (text.ToString().Trim().Length > 0)
                        res.Append(text.ToString());
                    text.Length = 0;
                    res.Append(x);
                    wasTag = true;
                }
                else
                {
                    text.Append(x);
                }
            }

            wasSlash = x == '\\' && !wasSlash;
        }

        return res.ToString();
    }

    private static void RemoveWhiteSpacesXML(string[] xml)
    {
        for (int i = 0, l = xml.Length; i < l; i++)
        {
            xml[i] = RemoveWhiteSpacesXML(xml[i]);
        }
    }
}
